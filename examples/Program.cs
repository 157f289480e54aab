/*
 * Builds the service URL and locale through XMLHelper from the configuration, runs the OPCHelper
 * call named by the first argument, and prints each returned string on its own line. The exit code
 * is 0 after printing, 1 when a write is refused and 2 for an unknown or missing command.
 */
using System;
using OPCXmlDaClient;

// Runs one OPCHelper job against the server that App.config names, and prints what it returns.
class Program
{
    static int Main(string[] args)
    {
        XMLHelper xmlhelper = new XMLHelper();
        OPCHelper opc = new OPCHelper();
        string url = xmlhelper.GetServiceURL(xmlhelper.GetServiceURLConfig());
        string locale = xmlhelper.GetLocaleIdConfig();
        string handle = "example";
        string[] result;
        // With no arguments the switch sees the empty string and falls through to the usage text
        // with exit code 2.
        switch (args.Length > 0 ? args[0] : "")
        {
            case "status":
                result = new string[] { opc.GETSERVERSTATUS(url, locale, handle) };
                break;
            case "info":
                result = new string[] { opc.GETSERVERINFO(url, locale, handle) };
                break;
            case "browse":
                // PATH and FILTER are taken from the second and third arguments.
                result = opc.BROWSEELEMENT(url, locale, handle, args[1], args[2]);
                break;
            case "tags":
                result = opc.RETURNTAGS(url, locale, handle, args[1], int.Parse(args[2]));
                break;
            case "read":
                result = opc.READVALUES(url, locale, handle, Rest(args, 1));
                break;
            case "write":
                // After the password in args[1], every remaining argument is one NAME=VALUE pair.
                string[] names = Rest(args, 2);
                string[] values = new string[names.Length];
                for (int i = 0; i < names.Length; i++)
                {
                    // The split is at the first '=', so "A=b=c" gives name "A" and value "b=c".
                    // The value must be cut out before names[i] is shortened in place.
                    int eq = names[i].IndexOf('=');
                    values[i] = names[i].Substring(eq + 1);
                    names[i] = names[i].Substring(0, eq);
                }
                result = opc.WRITEVALUES(url, locale, handle, names, values, args[1]);
                // A null result, not an empty array, is how WRITEVALUES signals the refused
                // password.
                if (result == null)
                {
                    Console.WriteLine("write refused: the password differs from WritePassword");
                    return 1;
                }
                break;
            default:
                Console.WriteLine("usage: status | info | browse PATH FILTER | tags PATH LEVELS | read NAME... | write PASSWORD NAME=VALUE...");
                return 2;
        }
        foreach (string line in result)
        {
            Console.WriteLine(line);
        }
        return 0;
    }

    /// <summary>
    /// Copies the arguments from index 'from' to the end; when 'from' equals the length, the result
    /// is empty.
    /// </summary>
    static string[] Rest(string[] args, int from)
    {
        string[] rest = new string[args.Length - from];
        Array.Copy(args, from, rest, 0, rest.Length);
        return rest;
    }
}
