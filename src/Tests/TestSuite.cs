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
			ITest[] array = tests;
			foreach (ITest iTest in array)
			{
				iTest.Run();
			}
		}
	}
}
