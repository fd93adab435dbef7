// Stand-in for the IMS anonymiser ("java.exe -jar ...\target\ims-anonymize-other-1.0-SNAPSHOT.jar"),
// placed by the tests at <folder>/jre/bin/java.exe. It writes its arguments and every row it gets to
// received.txt beside the jar it is given (<folder>/target/). It asks for rows with "IMSDATA:" until ".END" and exits 0; with
// CODE16=FAIL... it writes two lines to stderr and exits 2 without asking.
using System;
using System.Collections.Generic;
using System.IO;

static class Program
{
    static int Main(string[] args)
    {
        var received = new List<string> { string.Join(" ", args) };
        string jarFolder = Path.GetDirectoryName(args[Array.IndexOf(args, "-jar") + 1].Replace('\\', '/'));
        string receivedPath = Path.Combine(Directory.CreateDirectory(jarFolder).FullName, "received.txt");
        if (Array.Exists(args, a => a.StartsWith("CODE16=FAIL")))
        {
            Console.Error.WriteLine("ERROR: unknown CODE16");
            Console.Error.WriteLine("ERROR: nothing anonymised");
            File.WriteAllLines(receivedPath, received);
            return 2;
        }
        while (true)
        {
            Console.WriteLine("IMSDATA:");
            string line = Console.ReadLine();
            if (line == null || line == ".END")
                break;
            received.Add(line);
        }
        File.WriteAllLines(receivedPath, received);
        return 0;
    }
}
