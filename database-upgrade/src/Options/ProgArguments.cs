/*
 * Parses the command line in one left-to-right pass. Unknown arguments are skipped without error,
 * and a flag that is not given stays false.
 */
namespace Options
{
    /// <summary>
    /// Command line: -automode, -closeafterrun and -connectionstring "value", in any case, with /
    /// in place of - allowed.
    /// </summary>
    public class ProgArguments
    {
        public bool Automode { get; set; }

        public bool CloseAfterRun { get; set; }

        public string ConnectionString { get; set; }

        public static ProgArguments Parse(string[] args)
        {
            var arguments = new ProgArguments();
            for (var i = 0; i < args.Length; i++)
            {
                switch (args[i].Replace('/', '-').ToLowerInvariant())
                {
                    case "-automode":
                        arguments.Automode = true;
                        break;
                    case "-closeafterrun":
                        arguments.CloseAfterRun = true;
                        break;
                    case "-connectionstring":
                        // The value after the switch is taken unchanged and skipped by ++i, so
                        // "-connectionstring -automode" sets the string to "-automode". A trailing
                        // switch with nothing after it leaves ConnectionString as it was, and a
                        // repeated switch overwrites it.
                        if (i + 1 < args.Length) arguments.ConnectionString = args[++i];
                        break;
                }
            }
            return arguments;
        }
    }
}
