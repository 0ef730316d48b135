/// <summary>
/// 伤害受击数据
/// </summary>
public class HurtData
{

	public enum Type
	{
		None,
		Physical,	//物理
		Magical,	//魔法
		Real,		//真实
	}

	/// <summary>
	/// The defaults describe a physical Skill1 hit for skill number 1, with zero damage and zero
	/// penetration until set.
	/// </summary>
	public StateController.StateEnum stateEnum = StateController.StateEnum.Skill1;
	public Type type = Type.Physical;
	public int skillNum = 1;
	public float damage;
	public float penetration;

}
