// A badge or celestial-monster cell of Panel_PokemonRent: the same cell as Panel_PersonalInformation's badges.
public class UIPokemonRentItem : UIBadgeItem
{
}
