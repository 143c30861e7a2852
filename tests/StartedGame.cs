using System;

namespace Kuchibi.Tests
{
    /// <summary>One game brought to its main menu, shared by the tests of a class that only need its objects.</summary>
    public sealed class StartedGame : IDisposable
    {
        public readonly GameDriver Driver;

        public StartedGame()
        {
            Driver = new GameDriver();
            Driver.ToMainMenu();
        }

        public void Dispose()
        {
            Driver.Dispose();
        }
    }
}
