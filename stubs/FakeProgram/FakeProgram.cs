// Zástupce (stubs/) programu, který launcher spouští, i setupu, který stáhne: připíše své argumenty
// jako jeden řádek do souboru <exe>.args.txt vedle sebe a skončí.
using System;
using System.IO;
using System.Reflection;

static class FakeProgram
{
    static void Main(string[] pArgs)
    {
        File.AppendAllText(Assembly.GetExecutingAssembly().Location + ".args.txt", String.Join(" ", pArgs) + Environment.NewLine);
    }
}
