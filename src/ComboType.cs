/*
 * The combo tier of a monster arrow kill, from no combo to six quick kills in a row.
 */
public enum ComboType
{
    None,
    Combo2x,
    Combo3x,
    Combo4x,
    Combo5x,
    Combo6x
}
