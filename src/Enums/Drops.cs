/*
 * Two drop kinds with fixed values: Money 0 and XP 1.
 */
namespace Bravelio.Enums {
	public enum Drop {
		Money = 0,
		XP = 1
	}
}
