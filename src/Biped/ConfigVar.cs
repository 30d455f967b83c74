/*
 * Declares a change callback that receives a ConfigVar, plus enums for value operations and
 * vanish-object lifecycle stages.
 */
namespace Biped
{
	public delegate void ValueChangeDelegate(ConfigVar var);

	public enum ValueOp
	{
		ValueSet,
		ValueAdd,
		ValueDec,
		ValueMult,
		ValueDiv
	}

	public enum VanishObjectState
	{
		ASLEEP,
		APPEAR,
		AWAKE,
		PREVANISH,
		VANISH
	}
}
