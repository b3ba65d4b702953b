/*
 * Loads application settings once, in the static constructor, into read-only static properties, so
 * the first access to any member reads every value and can fail. The two base file settings are
 * required: a missing or empty value is traced and raises ConfigurationErrorsException. Because
 * this happens during type initialization, callers receive it wrapped in a
 * TypeInitializationException. The two path getters resolve those names against the executing
 * assembly's folder and check on every call that the file exists.
 */
namespace Gardavik.Assets.WoonlastenWebservice.Shared.Configuration
{
    using global::System;
    using global::System.Configuration;
    using global::System.Diagnostics;
    using global::System.IO;
    using global::System.Reflection;

    public static class Configuration
    {
        static Configuration()
        {
            AuthenticationUserName = ConfigurationManager.AppSettings["AuthenticationUserName"] ?? string.Empty;
            AuthenticationPassword = ConfigurationManager.AppSettings["AuthenticationPassword"] ?? string.Empty;
            // Defaults to true when the key is absent; otherwise only the exact, case-sensitive
            // "true" gives true, so "True" gives false.
            Use1VerdienersSpecificatie = ConfigurationManager.AppSettings["Use1VerdienersSpecificatie"] == null || ConfigurationManager.AppSettings["Use1VerdienersSpecificatie"] == "true";
            BaseProfilesPath = ConfigurationManager.AppSettings["BaseProfilesPath"];
            if (string.IsNullOrEmpty(BaseProfilesPath))
            {
                Trace.WriteLine("BaseProfilesPath is niet opgegeven in het configuratiebestand. Geef alleen een bestandsnaam op en zet deze in de programma-map.");
                throw new ConfigurationErrorsException("BaseProfilesPath is niet opgegeven in het configuratiebestand. Geef alleen een bestandsnaam op en zet deze in de programma-map.");
            }
            BaseNutsproductenPath = ConfigurationManager.AppSettings["BaseNutsproductenPath"];
            if (string.IsNullOrEmpty(BaseNutsproductenPath))
            {
                Trace.WriteLine("BaseNutsproductenPath is niet opgegeven in het configuratiebestand. Geef alleen een bestandsnaam op en zet deze in de programma-map.");
                throw new ConfigurationErrorsException("BaseNutsproductenPath is niet opgegeven in het configuratiebestand. Geef alleen een bestandsnaam op en zet deze in de programma-map.");
            }
            // Falls back to an empty string when no "default" connection string is configured.
            ConnectionString = ConfigurationManager.ConnectionStrings["default"] != null ? ConfigurationManager.ConnectionStrings["default"].ConnectionString : string.Empty;

            // The null-conditional call keeps an absent key as null, which compares as false;
            // after lowering, "TRUE" or "1" give true and "yes" gives false.
            var printRekenkernConfigValue = ConfigurationManager.AppSettings["PrintRekenkernInputOutput"]
                ?.ToLower();
            PrintRekenkernInputOutput = printRekenkernConfigValue == "true" || printRekenkernConfigValue == "1";
            // Not validated here, so it may be null or empty.
            PrintRekenkernDir = ConfigurationManager.AppSettings["PrintRekenkernDir"];

        }

        public static string AuthenticationUserName { get; }
        public static string AuthenticationPassword { get; }

        public static bool Use1VerdienersSpecificatie { get; }

        public static bool PrintRekenkernInputOutput { get; }

        public static string PrintRekenkernDir { get; }

        private static string BaseProfilesPath { get; }

        private static string BaseNutsproductenPath { get; }

        public static string ConnectionString { get; }

        public static string GetBaseProfilesPath()
        {
            // Path.Combine returns an absolute configured path unchanged, so only a relative name
            // is placed in the assembly folder; for example "profiles.xml" beside C:\app\x.dll
            // becomes C:\app\profiles.xml.
            var fileName = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), BaseProfilesPath ?? "");

            if (File.Exists(fileName))
            {
                return fileName;
            }

            Trace.WriteLine("BaseProfilesPath \"" + fileName + "\"bestaat niet.");
            throw new ConfigurationErrorsException("BaseProfilesPath \"" + fileName + "\"bestaat niet.");
        }

        public static string GetBaseNutsproductenPath()
        {
            // Resolves the same way as GetBaseProfilesPath and fails the same way when the file is
            // missing.
            var fileName = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), BaseNutsproductenPath ?? "");

            if (File.Exists(fileName))
            {
                return fileName;
            }

            Trace.WriteLine("BaseNutsproductenPath \"" + fileName + "\"bestaat niet.");
            throw new ConfigurationErrorsException("BaseNutsproductenPath \"" + fileName + "\"bestaat niet.");
        }
    }
}
