/*
 * How a character was killed. ScoreManager scores arrow kills, combos and long shots only for
 * ByArrow, and combo blasts do not harm the lift car.
 */
public enum KillType
{
    ByArrow,
    ByPlayer,
    ByExplosion,
    ByComboExplosion
}
