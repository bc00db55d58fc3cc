using System;

namespace setup;

static class Program
{
    [STAThread]
    static void Main()
    {
        AppHost.start();
    }
}
