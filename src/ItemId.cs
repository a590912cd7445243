/*
 * The numbers of the inventory fields that the code names; the shop's items use their field
 * numbers directly.
 */
public static class ItemId
{
    public const int Landmine = 2;
    public const int Coin = 3;
    public const int HaveMadeAppStorePurchase = 4;
    public const int GamesPlayed = 8;
    public const int ConfirmationAlert = 9;
    public const int HelpedUsedFreeCoin = 10;
    public const int NonSkippableAdCount = 11;
    public const int SceneSkipPaidFlag = 12;
}
