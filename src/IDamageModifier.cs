/// <summary>
/// A component that changes the damage a bullet does to the Entity on its object, asked by
/// Entity.TakeDamage.
/// </summary>
public interface IDamageModifier {

	int ModifyDamage(int damage, Bullet bullet);
}
