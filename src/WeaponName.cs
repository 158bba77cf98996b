/// <summary>
/// The game's weapons and hit sources. Nada (0, also what a missing saved value reads as) is
/// the empty slot. Saved as an int and used to index arrays sized by the count; each name is also
/// the weapon's icon name. The catalogue weapons follow in DataManager's order, then the hit
/// sources outside it.
/// </summary>
public enum WeaponName
{
	Nada, Axe, Bat, Club, Sword, Katana, Lightsaber, Pistol, Revolver, Shotgun, Machinegun,
	Flamethrower, Minigun, Bazooka, Plasmagun, Chainsaw, Bird, Bowl, None, Unarmed, PositiveLight
}
