/*
 * Names five element kinds, valued 0 to 4 in declaration order.
 */
namespace LevelBuilder.LevelElements
{
	public enum ElementType
	{
		Block,
		Prop,
		Trigger,
		Receiver,
		Player
	}
}
