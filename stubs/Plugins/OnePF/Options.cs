// Stands in for OpenIAB's Options and OptionsVerifyMode: the settings handed to OpenIAB.init.
using System;
using System.Collections.Generic;

namespace OnePF
{
    public enum OptionsVerifyMode
    {
        VERIFY_SKIP
    }

    public class Options : IDisposable
    {
        public OptionsVerifyMode verifyMode;

        public Dictionary<string, string> storeKeys = new Dictionary<string, string>();

        public void Dispose()
        {
            storeKeys = null;
        }
    }
}
