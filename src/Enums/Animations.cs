/*
 * Animation states for units; None is -1, and the rest count up from zero.
 */
namespace Bravelio.Enums {
	public enum Animations {
		None = -1,
		
		Move = 0,
		Prepare = 1,
		Attack = 2,
		Death = 3
	}
}
