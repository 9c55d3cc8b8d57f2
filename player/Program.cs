using System;

namespace Bravelio.Player
{
    /// <summary>
    /// The console player: `dotnet run --project player [-- --prefs FILE]`, then typed commands (see Session.Usage).
    /// The progress is kept in bravelio.prefs in the current folder, or the file BRAVELIO_PREFS or --prefs names.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] inArgs)
        {
            string prefs = Environment.GetEnvironmentVariable("BRAVELIO_PREFS");
            for (int i = 0; i < inArgs.Length; i++)
            {
                if (inArgs[i] == "--prefs" && i + 1 < inArgs.Length)
                {
                    prefs = inArgs[++i];
                }
                else
                {
                    Console.Error.WriteLine("usage: Player [--prefs FILE]");
                    return 2;
                }
            }
            Session session = Session.Start(string.IsNullOrEmpty(prefs) ? "bravelio.prefs" : prefs);
            Console.Write(session.TakeOutput());
            string line;
            while (!session.Ended && (line = Console.ReadLine()) != null)
            {
                Console.Write(session.Execute(line));
            }
            if (!session.Ended)
            {
                session.Execute("quit");
            }
            return 0;
        }
    }
}
