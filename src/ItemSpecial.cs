// Item and award ids that the fight club exchange names (Panel_FC_Exchange casts them to int).
public enum ItemSpecial
{
	FC_ExchangeCoin = 3169,
	WL_ExchangeCoin,
	WL_Card,
	WL_Kalos_CHAMPION
}
