/*
 * Runs the held tests in array order; a null array throws in Run.
 */
namespace Bravelio.Tests
{
	public class TestSuite : ITest
	{
		private ITest[] tests;

		public TestSuite(ITest[] inTests)
		{
			tests = inTests;
		}

		public void Run()
		{
			foreach (ITest test in tests)
			{
				test.Run();
			}
		}
	}
}
