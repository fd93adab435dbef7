// Zástupce (stubs/) aktualizačního serveru launcheru SyvoTor: UpdateServer <port> <složka vydání> <Setup|Copy>.
// Na 127.0.0.1:<port>/config vrací konfiguraci verzí spočtenou při startu ze souborů ve složce (nejvyšší verze souboru,
// adresy a MD5 všech souborů, typ setupu z příkazové řádky), soubory podává na /files/<jméno>
// ve stavu z okamžiku dotazu.
// Každý dotaz vypíše na výstup i s ticketem z hlavičky a z dotazu.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Diagnostics;
using System.Text;

static class UpdateServer
{
    static void Main(string[] pArgs)
    {
        string myPrefix = "http://127.0.0.1:" + pArgs[0] + "/";
        string myConfig = VersionConfig(myPrefix + "files/", pArgs[1], pArgs[2]);
        HttpListener myListener = new HttpListener();
        myListener.Prefixes.Add(myPrefix);
        myListener.Start();
        Console.WriteLine("Listening on " + myPrefix);
        while (true)
        {
            HttpListenerContext myContext = myListener.GetContext();
            HttpListenerRequest myRequest = myContext.Request;
            Console.WriteLine("{0} Ticket: {1}", myRequest.RawUrl, myRequest.Headers["Ticket"]);
            string myFile = Path.Combine(pArgs[1], Path.GetFileName(myRequest.Url.AbsolutePath));
            byte[] myBody = new byte[0];
            if (myRequest.Url.AbsolutePath == "/config")
                myBody = Encoding.UTF8.GetBytes(myConfig);
            else if (myRequest.Url.AbsolutePath.StartsWith("/files/") && File.Exists(myFile))
                myBody = File.ReadAllBytes(myFile);
            else
                myContext.Response.StatusCode = 404;
            myContext.Response.OutputStream.Write(myBody, 0, myBody.Length);
            myContext.Response.Close();
        }
    }

    static string VersionConfig(string pUrl, string pFolder, string pSetupType)
    {
        string[] myFiles = Directory.GetFiles(pFolder).OrderBy(f => f).ToArray();
        Version myVersion = myFiles.Select(f => FileVersionInfo.GetVersionInfo(f).FileVersion)
            .Where(v => !String.IsNullOrEmpty(v)).Select(v => new Version(v)).Max();
        string myPaths = String.Join(",", myFiles.Select(f => pUrl + Path.GetFileName(f)));
        string myMD5s = String.Join(",", myFiles.Select(f => BitConverter.ToString(MD5.Create().ComputeHash(File.ReadAllBytes(f))).Replace("-", "")));
        return String.Format("FullVersion={0};FullPath={1};FullMD5={2};SetupType={3}", myVersion, myPaths, myMD5s, pSetupType);
    }
}
