/*
 * Upgrades a SQL Server database from the version stored in it to the newest update script found
 * in Major_, Minor_ and Service_ folders beside the executable, either through the form or
 * unattended in automode. A version check opens one SqlConnection, verifies sysadmin and 'Create
 * function' rights, reads the stored version, and rejects blacklisted versions and versions below
 * 10.0. An upgrade then loops. BepaalUpdatescriptNaam picks the next script above the current
 * version, the background worker fills in placeholders and runs it through SMO on that connection,
 * and the completion handler picks the next one. Once at least one script has run, post-update.sql
 * runs and OperationFinished ends the run. The State property decides which controls are enabled,
 * and the fields server, database, dbUser, dbVersie, upgradeFile, geupdate and error are shared
 * between the UI thread and the worker.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.Json;
using System.Windows.Forms;
using Database_upgrade.Options;
using log4net;
using log4net.Appender;
using log4net.Config;
using log4net.Layout;
using Microsoft.SqlServer.Management.Common;
using Microsoft.SqlServer.Management.Smo;

namespace Database_upgrade
{
    public class DataBaseUpgrade : Form
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(DataBaseUpgrade));

        /// <summary>
        /// Steps of one run, in order. The form stays in initialized until a customer name is
        /// typed, then moves to readyForVersionCheck, and to readyForUpgrade after a passed check.
        /// It is in upgrading while update scripts run, in postUpgrade for the final script or
        /// after a failed script, and in finished once the run ends.
        /// </summary>
        public enum States
        {
            initialized,
            readyForVersionCheck,
            readyForUpgrade,
            upgrading,
            postUpgrade,
            finished
        }

        private States state;

        /// <summary>
        /// Setting State refreshes the enabled controls, so it belongs on the UI thread;
        /// ZoekVervangVoerUit, which runs on the worker thread, writes the field instead.
        /// </summary>
        public States State
        {
            get => state;
            set
            {
                state = value;
                EnableDisableControls();
            }
        }

        /// <summary>
        /// Update scripts found at startup, keyed by the major, minor and service numbers of their
        /// folders. Each list holds the iteration number and full path in file name order.
        /// SetUpdateFiles fills it once, and it is only read after that.
        /// </summary>
        private Dictionary<(int major, int minor, int service), List<(int subVersion, string filename)>> UpdateFiles =
            new Dictionary<(int major, int minor, int service), List<(int subVersion, string filename)>>();

        /// <summary>
        /// Shape of blacklist.json: an object with a Blacklist holding a Versions array of
        /// Start/End pairs.
        /// </summary>
        private class BlacklistJson
        {
            public Blacklist Blacklist { get; set; }
        }

        private class Blacklist
        {
            public List<Version> Versions { get; set; }
        }

        /// <summary>
        /// Inside this class this name hides System.Version. Start and End are nine-digit versions,
        /// and both ends of the range are blocked.
        /// </summary>
        private class Version
        {
            public int Start { get; set; }
            public int End { get; set; }
        }

        /// <summary>
        /// Replaced by SetBlacklist in the constructor; GetDbVersion loops over its Versions.
        /// </summary>
        private Blacklist SavedBlacklist = new Blacklist();

        /// <summary>
        /// Log file in the temp folder; the log4net appender writes it, and OperationFinished opens
        /// it after an interactive upgrade.
        /// </summary>
        private readonly string logfilename;
        /// <summary>
        /// Connection values copied from the form by GetDbVersion and BtnUpgradeClick; the worker
        /// thread and ExecuteSqlScript read these copies, not the controls.
        /// </summary>
        private string server = string.Empty;
        private string database = string.Empty;
        private string user = string.Empty;
        private string password = string.Empty;
        private string dbUser = string.Empty;
        public const string SqlCommandFailed = "SQL Command failed.";
        /// <summary>
        /// Set by script, stream and read failures on both threads; once set, it turns the run into
        /// a failed one and sends it to postUpgrade.
        /// </summary>
        private bool error;
        /// <summary>
        /// Current version in nine-digit form. It is read from the database and then moved to each
        /// script's version as that script is chosen; it is -1 when reading failed.
        /// </summary>
        private int dbVersie;
        private const string Tooltipdbuser = "Dit is de user waarmee de applicatie verbinding maakt met de database.\r\nDit is standaard de user gardavik, maar bij installatie kan hier een andere user gekozen zijn.";

        private const string TooltipDomainuser =
            "Indien u kiest voor de domain user kan de applicatie geen username en wachtwoord doorgeven.\r\n" +
            "De applicatie gebruikt dan de huidige windows credentials.\r\n" +
            "Indien deze niet voldoen, moet u de applicatie via runas laten uitvoeren door een gebruiker welke voldoende rechten heeft op de database.";

        private const string Dbprefix = "gardavik_";
        private const int ConvertWizardScript = 13;
        /// <summary>
        /// Receives the number parsed from the third line of osql output in DbOutputDataReceived.
        /// </summary>
        private int parsedValue;
        private const string SaUser = "sa user";
        private const string Sa = "sa";
        private const string ScriptUser = "gardavik";
        private const string FinalScript = "post-update.sql";
        /// <summary>
        /// Counts the output lines of an osql command run, empty ones included; reset before each
        /// such run.
        /// </summary>
        private int msTeller;
        private const string Exebestand = "osql.exe";
        /// <summary>
        /// True once the worker has completed at least one script in this upgrade; it decides
        /// whether post-update.sql runs and which final message is shown.
        /// </summary>
        private bool geupdate;
        /// <summary>
        /// Set from the login type radio buttons; when true, osql gets -E and no user or password.
        /// </summary>
        private bool windowsUser;
        /// <summary>
        /// Path of the next script to run, handed to the worker as its argument.
        /// </summary>
        private string upgradeFile;
        private readonly global::Options.ProgArguments arguments;
        /// <summary>
        /// Collects osql output for the message shown when the version line cannot be parsed.
        /// </summary>
        private StringBuilder outputDataReceivedStringBuilder;
        /// <summary>
        /// Opened by GetDbVersion and kept open for the whole run; scripts run on it through SMO,
        /// and OperationFinished closes it.
        /// </summary>
        private SqlConnection sqlConnection;

        /// <summary>
        /// Order matters here. The controls must exist before tooltips and texts are set, and the
        /// log appender must be configured before the first Log call. SetUpdateFiles and
        /// SetBlacklist read from the executable's folder, so a missing blacklist.json, or a
        /// matching folder whose name does not end in two digits, makes the constructor throw.
        /// </summary>
        public DataBaseUpgrade(global::Options.ProgArguments arguments)
        {
            this.arguments = arguments;
            InitializeComponent();
            logfilename = Path.Combine(Path.GetTempPath(), "updatedatabase.log");
            InitializeLogFile();

            Log.Info("---------------------------------------------------");
            Log.Info("New update started");
            toolTip1.SetToolTip(rbDomainUser, TooltipDomainuser);
            toolTip1.SetToolTip(txtDbUser, Tooltipdbuser);
            toolTip1.SetToolTip(lbldbUser, Tooltipdbuser);
            txtDbUser.Text = ScriptUser;
            if (!windowsUser)
            {
                lblroot.Text = SaUser;
                txtroot.Text = Sa;
            }

            // Appends the file version of the running assembly to the title bar.
            this.Text += "  " + GetAssemblyFileVersion();
            
            EnableDisableControls();
            SetUpdateFiles();
            SetBlacklist();
        }

        /// <summary>
        /// Runs on the Shown event, so automode starts only once the form is visible.
        /// </summary>
        private void OnShown(object sender, EventArgs e)
        {
            RunAutoMode(sender, e);
        }

        private void TxtKlantnaamTextChanged(object sender, EventArgs e)
        {
            // Spaces and dots become underscores. For example, "Klant A.1" gives
            // "gardavik_Klant_A_1".
            var databaseName = Dbprefix + txtKlantnaam.Text.Replace(" ", "_");
            txtDBNaam.Text = databaseName.Replace(".", "_");
            // Any change of the customer name forgets the version read earlier, so a new version
            // check is needed before an upgrade; an empty name goes back to initialized.
            State = string.IsNullOrEmpty(txtKlantnaam.Text) ? States.initialized : States.readyForVersionCheck;
            dbVersie = 0;
            txtdbversie.Text = string.Empty;
        }

        /// <summary>
        /// Maps State to the enabled controls. From readyForUpgrade on, all input fields are
        /// locked, so the values that passed the version check cannot change before the upgrade.
        /// Upgrading, postUpgrade and finished also disable both buttons, so nothing more can be
        /// started from the form once a run has begun.
        /// </summary>
        private void EnableDisableControls()
        {
            switch (State)
            {
                case States.initialized:
                    btnUpgrade.Enabled = false;
                    btnUpgrade.Enabled = false;
                    txtKlantnaam.Enabled = true;
                    txtDBNaam.Enabled = true;
                    txtDbUser.Enabled = true;
                    txtRootPass.Enabled = true;
                    txtroot.Enabled = true;
                    rbSQLUser.Enabled = true;
                    rbDomainUser.Enabled = true;
                    txtServer.Enabled = true;
                    break;


                case States.readyForVersionCheck:
                    btndbversion.Enabled = true;
                    btnUpgrade.Enabled = false;
                    txtKlantnaam.Enabled = true;
                    txtDBNaam.Enabled = true;
                    txtDbUser.Enabled = true;
                    txtRootPass.Enabled = true;
                    txtroot.Enabled = true;
                    rbSQLUser.Enabled = true;
                    rbDomainUser.Enabled = true;
                    txtServer.Enabled = true;
                    break;

                case States.readyForUpgrade:
                    btnUpgrade.Enabled = true;
                    btndbversion.Enabled = true;
                    txtKlantnaam.Enabled = false;
                    txtDBNaam.Enabled = false;
                    txtDbUser.Enabled = false;
                    txtRootPass.Enabled = false;
                    txtroot.Enabled = false;
                    rbSQLUser.Enabled = false;
                    rbDomainUser.Enabled = false;
                    txtServer.Enabled = false;
                    break;

                case States.upgrading:
                    btndbversion.Enabled = false;
                    btnUpgrade.Enabled = false;
                    txtKlantnaam.Enabled = false;
                    txtDBNaam.Enabled = false;
                    txtDbUser.Enabled = false;
                    txtRootPass.Enabled = false;
                    txtroot.Enabled = false;
                    rbSQLUser.Enabled = false;
                    rbDomainUser.Enabled = false;
                    txtServer.Enabled = false;
                    break;

                case States.postUpgrade:
                    btndbversion.Enabled = false;
                    btnUpgrade.Enabled = false;
                    txtKlantnaam.Enabled = false;
                    txtDBNaam.Enabled = false;
                    txtDbUser.Enabled = false;
                    txtRootPass.Enabled = false;
                    txtroot.Enabled = false;
                    rbSQLUser.Enabled = false;
                    rbDomainUser.Enabled = false;
                    txtServer.Enabled = false;
                    break;

                case States.finished:
                    btndbversion.Enabled = false;
                    btnUpgrade.Enabled = false;
                    txtKlantnaam.Enabled = false;
                    txtDBNaam.Enabled = false;
                    txtDbUser.Enabled = false;
                    txtRootPass.Enabled = false;
                    txtroot.Enabled = false;
                    rbSQLUser.Enabled = false;
                    rbDomainUser.Enabled = false;
                    txtServer.Enabled = false;
                    break;
            }
        }

        /// <summary>
        /// Copies the form values into the fields the worker reads. State must be upgrading before
        /// BepaalUpdatescriptNaam, which throws in any state other than upgrading or postUpgrade.
        /// When no script is newer than the stored version, the run ends at once with no script
        /// run. The wait cursor stays until OperationFinished resets it.
        /// </summary>
        private void BtnUpgradeClick(object sender, EventArgs e)
        {
            Cursor = Cursors.WaitCursor;
            server = txtServer.Text;
            database = txtDBNaam.Text;
            user = txtroot.Text;
            password = txtRootPass.Text;
            dbUser = txtDbUser.Text;
            geupdate = false;
            State = States.upgrading;
            if (BepaalUpdatescriptNaam()) DoUpgrade();
            else OperationFinished();
        }

        /// <summary>
        /// Starts the worker on upgradeFile, and RunWorkerCompleted continues the chain. If the
        /// worker is still busy nothing is started, and any other state throws.
        /// </summary>
        private void DoUpgrade()
        {
            switch (State)
            {
                case States.upgrading:
                case States.postUpgrade:

                    if (!bgWorker.IsBusy)
                        bgWorker.RunWorkerAsync(upgradeFile);
                    break;

                default:
                    throw new InvalidOperationException();
            }
        }

        /// <summary>
        /// The cursor is reset here because the version check runs synchronously on the UI thread.
        /// </summary>
        private void BtnGetDbversionClick(object sender, EventArgs e)
        {
            Cursor = Cursors.WaitCursor;
            GetDbVersion();
            Cursor = Cursors.Default;
        }

        /// <summary>
        /// Ends in readyForUpgrade only when every check passes. Each failure sets State to
        /// initialized and, where the code sets one, an exit code for Program.
        /// </summary>
        private void GetDbVersion()
        {
            server = txtServer.Text;
            database = txtDBNaam.Text;
            user = txtroot.Text;
            password = txtRootPass.Text;
            error = false;
            // Domain login uses the current Windows credentials; otherwise the form's user and
            // password go into the connection string.
            var userPart = rbDomainUser.Checked
                ? "Trusted_Connection=True;"
                : $"User Id ={user}; Password ={password};";
            // A connection string given as a program argument replaces all form values, the login
            // type included.
            var connectionString = string.IsNullOrEmpty(arguments.ConnectionString)
                ? $"Server={server};Database={database};{userPart}"
                : arguments.ConnectionString;
            // A repeated check replaces the connection from the previous check.
            sqlConnection?.Dispose();
            sqlConnection = new SqlConnection(connectionString);
            try
            {
                sqlConnection.Open();
            }
            catch (Exception ex)
            {
                ShowMessageBox(ex.Message + "\n\nControleer de ingevoerde gegevens.", "Fout bij verbinding maken met databsase");
                State = States.initialized;
                return;
            }

            // IS_SRVROLEMEMBER returns 1 for a sysadmin, which Convert.ToBoolean turns into true.
            var (querySuccessful, reader, command) = ExecuteQuery("SELECT IS_SRVROLEMEMBER('sysadmin');");
            var sysAdmin = false;
            if (querySuccessful && reader.HasRows)
            {
                reader.Read();
                sysAdmin = Convert.ToBoolean(reader[0]);
            }

            // The reader must be closed before the next query, as the connection allows one open
            // reader at a time.
            reader?.Close();

            var sysAdminError = string.Empty;
            if (!querySuccessful)
            {
                sysAdminError =
                    "De controle op sysadmin rechten kon niet worden uitgevoerd.\r\nControleer of u de juiste database, server en user hebt ingevuld.\r\nWilt u toch doorgaan?";
            }
            else if (!sysAdmin)
            {
                sysAdminError =
                    "De gebruiker heeft sysadmin rechten nodig om de upgrade succesvol uit te kunnen voeren. We hebben niet kunnen vaststellen dat u deze rechten heeft.\r\nWilt u toch doorgaan?";
            }

            // Only an explicit Yes continues, and the run is then logged as possibly lacking
            // sysadmin rights.
            if (!querySuccessful || !sysAdmin)
            {
                if (arguments.Automode || MessageBox.Show(sysAdminError, "WAARSCHUWING", MessageBoxButtons.YesNo,
                        MessageBoxIcon.Warning) != DialogResult.Yes)
                {
                    Program.SetExitValue(ExitCodes.NotEnoughRights, arguments);
                    State = States.initialized;
                    return;
                }

                Log.Warn("DB Upgrade toch uitgevoerd, mogelijk zonder sysadmin rechten.");
            }

            (querySuccessful, reader, command) = ExecuteQuery("SELECT COUNT(*) FROM sys.fn_my_permissions(null, 'database') WHERE permission_name = 'Create function';");
            // Counts the 'Create function' rows among the caller's database permissions; any count
            // above zero converts to true. Unlike the sysadmin check, this one cannot be
            // overridden.
            var functionCreationPermission = false;
            if (querySuccessful && reader.HasRows)
            {
                reader.Read();
                functionCreationPermission = Convert.ToBoolean(reader[0]);
            }
            reader?.Close();
            
            if (!functionCreationPermission)
            {
                Program.SetExitValue(ExitCodes.NotEnoughRights, arguments);
                ShowMessageBox("Onvoldoende rechten om de upgrade uit te voeren. De gebruiker heeft 'Create Function' rechten nodig op de database.");
                State = States.initialized;
                return;
            }

            // getDbVersion returns -1 when the query failed or found no row.
            dbVersie = getDbVersion(out querySuccessful, out reader);
            Console.WriteLine("Database start version: " + dbVersie);

            if (querySuccessful && error)
            {
                Program.SetExitValue(ExitCodes.ErrorExecutingScript, arguments);
                ShowMessageBox("Er is een fout opgetreden, zie het log bestand in de tempfolder voor meer informatie");
                State = States.initialized;
                return;
            }

            if (!querySuccessful)
            {
                Program.SetExitValue(ExitCodes.ScriptException, arguments);
                Log.Error("Error bij ophalen versienummer");
                State = States.initialized;
                return;
            }

            foreach (var blacklist in SavedBlacklist.Versions)
            {
                if (dbVersie >= blacklist.Start && dbVersie <= blacklist.End)
                {
                    ShowMessageBox(
                        $"Vanaf deze (ontwikkel)versie mag niet geupgrade worden. Gebruik een back-up van vóór versie {GetFormattedVersion(blacklist.Start)}");
                    State = States.initialized;
                    return;
                }
            }

            // The update scripts only work from version 10 onwards (100000000 is 10.0.0.0).
            if (dbVersie < 100000000)
            {
                Program.SetExitValue(ExitCodes.ErrorReadingVersionNumber, arguments);
                State = States.initialized;
                ShowMessageBox("Deze versie van de upgrade tool ondersteunt enkel database upgrades vanaf 10.0. " +
                               "U kunt de upgrade tool van een versie tussen 10.0 en 11.1 gebruiken als tussenstap, en daarna de huidige upgrade nogmaals uitvoeren.");
                return;
            }

            // Only here does the form become ready for upgrade, and the formatted version is
            // shown.
            State = States.readyForUpgrade;
            txtdbversie.Text = GetFormattedVersion();
        }

        /// <summary>
        /// Reads versiondb from ae_overig when that table exists, otherwise from overig. It returns
        /// -1 when the query failed or returned no rows. The reader is closed before returning, so
        /// the caller's out reader is already closed.
        /// </summary>
        private int getDbVersion(out bool isSuccess, out SqlDataReader reader)
        {
            (isSuccess, reader, _) =
                ExecuteQuery(
                    $"IF OBJECT_ID (N'ae_overig', N'U') IS NOT NULL SELECT versiondb FROM ae_overig ElSE SELECT versiondb FROM overig;");

            var version = -1;
            if (isSuccess && reader.HasRows)
            {
                reader.Read();
                version = Convert.ToInt32(reader[0]);
            }

            reader?.Close();

            return version;
        }

        /// <summary>
        /// Runs on the UI thread after the worker finished a script in the upgrading state, and
        /// looks for the next script. When none is left, it either ends the run or, after at least
        /// one script, switches to postUpgrade with post-update.sql as upgradeFile and starts the
        /// worker again. geupdate is already true here, set by the completion handler. An exception
        /// shows its message and sets ExitCodes.NonDocumentedError.
        /// </summary>
        private void ScriptExecuted()
        {
            try
            {
                switch (State)
                {
                    case States.upgrading:
                        var found = BepaalUpdatescriptNaam();
                        if (!found)
                        {
                            OperationFinished();
                            return;
                        }

                        break;
                    case States.postUpgrade:
                        OperationFinished();
                        return;
                    case States.initialized:
                    case States.readyForUpgrade:
                    case States.finished:
                        throw new InvalidOperationException();
                }

                // Shows the version of the script about to run, or the last applied version when
                // switching to post-update.sql.
                txtdbversie.Text = GetFormattedVersion();
                if (geupdate) DoUpgrade();
            }
            catch (Exception ex)
            {
                Cursor = Cursors.Default;
                Program.SetExitValue(ExitCodes.NonDocumentedError, arguments);
                ShowMessageBox(ex.Message);
            }
        }

        /// <summary>
        /// Wired to TextChanged of the database name, server, user and password boxes; it only
        /// refreshes control states, which depend on State alone.
        /// </summary>
        private void Txtaangepast(object sender, EventArgs e)
        {
            EnableDisableControls();
        }

        /// <summary>
        /// Warns when the login name, trimmed and lowercased, is not sa; the typed value is kept
        /// either way.
        /// </summary>
        private void TxtrootLeave(object sender, EventArgs e)
        {
            if (txtroot.Text.Trim().ToLower() != Sa)
            {
                ShowMessageBox(
                    ("U probeert een user welke ongelijk is aan sa,\n" +
                     "indien deze user geen rechten heeft om de database tabellen aan te passen resulteert dit in een niet werkende update.\n" +
                     "Echter deze gebruiker mag wel het versienummer ophogen.\n" +
                     "Dit geeft problemen. Zorg ervoor dat u werkt met een gebruiker welke de database tabellen aan mag passen.\n" +
                     "De gebruiker waarmee ingelogd wordt op in de software heeft deze rechten standaard niet"),
                    "Let op de gebruikersrechten", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }
        }

        /// <summary>
        /// Double-clicking toggles read-only, so the derived database name can be edited by hand;
        /// the next change of the customer name overwrites it again.
        /// </summary>
        private void TxtDbNaamDoubleClick(object sender, MouseEventArgs e)
        {
            txtDBNaam.ReadOnly = !txtDBNaam.ReadOnly;
        }

        /// <summary>
        /// Both radio buttons call this on every change, and the result depends only on rbSQLUser.
        /// Switching to SQL login resets the user to sa, while domain login hides the user and
        /// password panel.
        /// </summary>
        private void RbUsertypeCheckedChanged(object sender, EventArgs e)
        {
            if (rbSQLUser.Checked)
            {
                windowsUser = false;
                txtroot.Text = Sa;
                lblroot.Text = SaUser;
                SqlPanel.Visible = true;
            }
            else
            {
                windowsUser = true;
                SqlPanel.Visible = false;
            }
        }

        private bool BepaalUpdatescriptNaam()
        {
            switch (State)
            {
                case States.upgrading:
                    if (UpdateFiles.Count == 0)
                    {
                        return false;
                    }

                    dbVersie++;
                    var (major, minor, service, iteration) = ParseVersion();
                    // Minor and service start at 0 for every major, so keys below the current
                    // version are also visited, but the version comparison skips their files. Each
                    // part stays below 100, matching its two digits.
                    for (var maj = major; maj < 100; maj++)
                    {
                        for (var min = 0; min < 100; min++)
                        {
                            for (var serv = 0; serv < 100; serv++)
                            {
                                var key = (maj, min, serv);
                                if (!UpdateFiles.TryGetValue(key, out var files))
                                {
                                    continue;
                                }

                                // Files are in name order, so the first one at or above the target
                                // is the lowest qualifying one in this folder.
                                foreach (var versionFile in files)
                                {
                                    if (GetIntVersion(maj, min, serv, versionFile.subVersion).Item2 <
                                        GetIntVersion(major, minor, service, iteration).Item2)
                                    {
                                        continue;
                                    }

                                    // dbVersie becomes the chosen script's version before the
                                    // script runs, so logs and the version box show the version
                                    // being applied.
                                    upgradeFile = versionFile.filename;
                                    SetVersion(maj, min, serv, versionFile.subVersion);
                                    return true;
                                }
                            }
                        }
                    }

                    // Nothing newer was found. This undoes the earlier increment, so the version
                    // logged and reported stays the version of the last script applied, or the
                    // version read when none ran.
                    dbVersie--;

                    // If no script has run yet in this upgrade, there is nothing to do, and the
                    // final script is not run either. Otherwise the final script follows.
                    if (!geupdate)
                    {
                        return false;
                    }

                    State = States.postUpgrade;
                    BepaalPostUpdatescriptNaam();
                    return true;
                case States.postUpgrade:
                    BepaalPostUpdatescriptNaam();
                    return true;
                case States.initialized:
                case States.readyForVersionCheck:
                case States.readyForUpgrade:
                case States.finished:
                default:
                    throw new InvalidOperationException();
            }
        }

        /// <summary>
        /// In any other state, upgradeFile is left as it is.
        /// </summary>
        private void BepaalPostUpdatescriptNaam()
        {
            if (State == States.postUpgrade)
            {
                // Beside the exe, as the update scripts, whatever the current folder is.
                upgradeFile = Path.Combine(Application.StartupPath, FinalScript);
            }
        }

        /// <summary>
        /// Every dialog goes through here so that automode never blocks on one; in automode nothing
        /// is shown.
        /// </summary>
        private void ShowMessageBox(string message, string caption = "",
            MessageBoxButtons messageBoxButtons = MessageBoxButtons.OK,
            MessageBoxIcon messageBoxIcon = MessageBoxIcon.None,
            MessageBoxDefaultButton messageBoxDefaultButton = MessageBoxDefaultButton.Button1)
        {
            if (!arguments.Automode)
            {
                MessageBox.Show(message, caption, messageBoxButtons, messageBoxIcon, messageBoxDefaultButton);
            }
        }

        /// <summary>
        /// Ends every run, successful or not. It sets finished and closes the connection opened by
        /// the version check. Then it either exits the application when CloseAfterRun is set,
        /// reports the result interactively when a script ran, or says that no newer update was
        /// found, which ShowMessageBox drops in automode. geupdate is cleared for a next run.
        /// </summary>
        private void OperationFinished()
        {
            State = States.finished;
            Cursor = Cursors.Default;
            sqlConnection?.Close();
            if (arguments.CloseAfterRun)
            {
                Console.WriteLine("Datbase upgraded version: " + dbVersie);
                Application.Exit();
            }
            else if (!arguments.Automode & geupdate)
            {
                if (error) ShowMessageBox("Er is een fout opgetreden gedurende de update. Bekijk het logbestand voor meer informatie.");
                else ShowMessageBox("De update is succesvol uitgevoerd.\nU werkt nu met de laatste versie van de database.");
                if (File.Exists(logfilename))
                {
                    Process.Start(logfilename);
                }
            }
            else
            {
                ShowMessageBox("Er is geen update naar een nieuwere versie gevonden.\nU werkt waarschijnlijk met de laatste versie");
            }

            geupdate = false;
        }

        /// <summary>
        /// One log file in the temp folder, appended across runs and rolling at 10 MB with two
        /// backups kept; ImmediateFlush writes each line at once. BasicConfigurator attaches the
        /// appender to the root logger, which Log uses.
        /// </summary>
        private void InitializeLogFile()
        {
            var appender = new RollingFileAppender
            {
                Layout = new PatternLayout("%d - %m%n"),
                File = logfilename,
                AppendToFile = true,
                MaxSizeRollBackups = 2,
                MaximumFileSize = "10MB",
                ImmediateFlush = true
            };
            appender.ActivateOptions();

            BasicConfigurator.Configure(appender);
        }

        private (int major, int minor, int service, int iteration) ParseVersion()
        {
            return ParseVersion(dbVersie);
        }

        /// <summary>
        /// Splits a nine-digit version after padding it with leading zeros. For example, 110203004
        /// gives 11, 2, 3, 4, and 90000000 pads to 090000000, giving 9, 0, 0, 0.
        /// </summary>
        private (int major, int minor, int service, int iteration) ParseVersion(int version)
        {
            var padded = version.ToString("D9");
            return (int.Parse(padded.Substring(0, 2)), int.Parse(padded.Substring(2, 2)),
                int.Parse(padded.Substring(4, 2)), int.Parse(padded.Substring(6, 3)));
        }

        /// <summary>
        /// Inverse of ParseVersion: it pads each part and parses the joined digits, so (11, 2, 3,
        /// 5) gives 110203005. It returns false and 0 when the joined text does not parse as an
        /// int.
        /// </summary>
        private (bool, int) GetIntVersion(int major, int minor, int service, int iteration) =>
            (int.TryParse($"{major:D2}{minor:D2}{service:D2}{iteration:D3}", out var result), result);

        private string GetFormattedVersion() => GetFormattedVersion(dbVersie);

        /// <summary>
        /// Versions below 999, such as the -1 from a failed read, are shown as the raw number.
        /// Others are shown as major.minor.service.iteration without padding, so 110203004 shows as
        /// 11.2.3.4.
        /// </summary>
        private string GetFormattedVersion(int version)
        {
            if (version < 999)
            {
                return version.ToString();
            }

            var (major, minor, service, iteration) = ParseVersion(version);
            return $"{major}.{minor}.{service}.{iteration}";
        }

        /// <summary>
        /// Refuses parts wider than their digit fields and then leaves dbVersie unchanged;
        /// otherwise it stores the combined number.
        /// </summary>
        private bool SetVersion(int major, int minor, int service, int iteration)
        {
            if (major > 99 || minor > 99 || service > 99 || iteration > 999)
            {
                return false;
            }

            (bool success, int result) = GetIntVersion(major, minor, service, iteration);
            dbVersie = result;
            return success;
        }

        /// <summary>
        /// Scans the executable's folder three levels deep: paths containing Major_, then Minor_,
        /// then Service_, each numbered by the last two characters of its path, so Major_11 is 11.
        /// Inside, every file whose path contains mssql-script-v is added, with the three
        /// characters before its last four as the iteration; mssql-script-v005.sql gives 5. A
        /// folder or file not fitting that pattern makes int.Parse throw.
        /// </summary>
        private void SetUpdateFiles()
        {
            foreach (var majorDir in Directory.GetDirectories(Application.StartupPath))
            {
                if (!majorDir.Contains("Major_"))
                {
                    continue;
                }

                var major = int.Parse(majorDir.Substring(majorDir.Length - 2));
                // GetDirectories returns full paths, and Path.Combine with a rooted second part
                // returns that part, so this lists the folders inside majorDir.
                foreach (var minorDir in Directory.GetDirectories(Path.Combine(Application.StartupPath, majorDir)))
                {
                    if (!minorDir.Contains("Minor_"))
                    {
                        continue;
                    }

                    var minor = int.Parse(minorDir.Substring(minorDir.Length - 2));
                    foreach (var serviceDir in Directory.GetDirectories(Path.Combine(Application.StartupPath, minorDir)))
                    {
                        if (!serviceDir.Contains("Service_"))
                        {
                            continue;
                        }

                        var service = int.Parse(serviceDir.Substring(serviceDir.Length - 2));
                        // In name order, so the scripts of one folder are found in version order.
                        foreach (var file in Directory.GetFiles(serviceDir).OrderBy(f => f))
                        {
                            if (!file.Contains("mssql-script-v"))
                            {
                                continue;
                            }

                            var key = (major, minor, service);
                            if (!UpdateFiles.ContainsKey(key))
                            {
                                UpdateFiles[key] = new List<(int subVersion, string filename)>();
                            }

                            var iteration = int.Parse(file.Substring(file.Length - 7, 3));
                            UpdateFiles[key].Add((iteration, file));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Designer layout. Besides positions, it wires the events the class depends on. Shown
        /// starts automode, and the worker's DoWork and RunWorkerCompleted run the script chain.
        /// The customer name derives the database name, and the other input boxes refresh control
        /// states; the database user box has no handler.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources =
                new System.ComponentModel.ComponentResourceManager(typeof(DataBaseUpgrade));
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.bgWorker = new System.ComponentModel.BackgroundWorker();
            this.label1 = new System.Windows.Forms.Label();
            this.lblDBnaam = new System.Windows.Forms.Label();
            this.txtKlantnaam = new System.Windows.Forms.TextBox();
            this.txtDBNaam = new System.Windows.Forms.TextBox();
            this.lblLoginType = new System.Windows.Forms.Label();
            this.rbSQLUser = new System.Windows.Forms.RadioButton();
            this.rbDomainUser = new System.Windows.Forms.RadioButton();
            this.txtServer = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.txtDbUser = new System.Windows.Forms.TextBox();
            this.lbldbUser = new System.Windows.Forms.Label();
            this.btndbversion = new System.Windows.Forms.Button();
            this.txtdbversie = new System.Windows.Forms.MaskedTextBox();
            this.lbldbversie = new System.Windows.Forms.Label();
            this.btnUpgrade = new System.Windows.Forms.Button();
            this.SqlPanel = new System.Windows.Forms.Panel();
            this.lblpass = new System.Windows.Forms.Label();
            this.txtRootPass = new System.Windows.Forms.TextBox();
            this.lblroot = new System.Windows.Forms.Label();
            this.txtroot = new System.Windows.Forms.TextBox();
            this.SqlPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // bgWorker
            // 
            this.bgWorker.WorkerReportsProgress = true;
            this.bgWorker.DoWork += new System.ComponentModel.DoWorkEventHandler(this.BackgroundWorker1DoWork);
            this.bgWorker.RunWorkerCompleted +=
                new System.ComponentModel.RunWorkerCompletedEventHandler(this.BackgroundWorker1RunWorkerCompleted);
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(11, 12);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(94, 20);
            this.label1.TabIndex = 0;
            this.label1.Text = "Klantnaam";
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lblDBnaam
            // 
            this.lblDBnaam.Location = new System.Drawing.Point(11, 38);
            this.lblDBnaam.Name = "lblDBnaam";
            this.lblDBnaam.Size = new System.Drawing.Size(94, 20);
            this.lblDBnaam.TabIndex = 2;
            this.lblDBnaam.Text = "Database naam";
            this.lblDBnaam.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // txtKlantnaam
            // 
            this.txtKlantnaam.Location = new System.Drawing.Point(112, 12);
            this.txtKlantnaam.Name = "txtKlantnaam";
            this.txtKlantnaam.Size = new System.Drawing.Size(457, 20);
            this.txtKlantnaam.TabIndex = 1;
            this.txtKlantnaam.TextChanged += new System.EventHandler(this.TxtKlantnaamTextChanged);
            // 
            // txtDBNaam
            // 
            this.txtDBNaam.Location = new System.Drawing.Point(112, 38);
            this.txtDBNaam.Name = "txtDBNaam";
            this.txtDBNaam.ReadOnly = true;
            this.txtDBNaam.Size = new System.Drawing.Size(457, 20);
            this.txtDBNaam.TabIndex = 3;
            this.txtDBNaam.Text = "gardavik_";
            this.txtDBNaam.TextChanged += new System.EventHandler(this.Txtaangepast);
            this.txtDBNaam.MouseDoubleClick +=
                new System.Windows.Forms.MouseEventHandler(this.TxtDbNaamDoubleClick);
            // 
            // lblLoginType
            // 
            this.lblLoginType.Location = new System.Drawing.Point(11, 63);
            this.lblLoginType.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.lblLoginType.Name = "lblLoginType";
            this.lblLoginType.Size = new System.Drawing.Size(94, 20);
            this.lblLoginType.TabIndex = 4;
            this.lblLoginType.Text = "Logintype";
            this.lblLoginType.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // rbSQLUser
            // 
            this.rbSQLUser.Checked = true;
            this.rbSQLUser.Location = new System.Drawing.Point(112, 63);
            this.rbSQLUser.Margin = new System.Windows.Forms.Padding(2);
            this.rbSQLUser.Name = "rbSQLUser";
            this.rbSQLUser.Size = new System.Drawing.Size(84, 20);
            this.rbSQLUser.TabIndex = 5;
            this.rbSQLUser.TabStop = true;
            this.rbSQLUser.Text = "SQL User";
            this.rbSQLUser.UseVisualStyleBackColor = true;
            this.rbSQLUser.CheckedChanged += new System.EventHandler(this.RbUsertypeCheckedChanged);
            // 
            // rbDomainUser
            // 
            this.rbDomainUser.Location = new System.Drawing.Point(200, 63);
            this.rbDomainUser.Margin = new System.Windows.Forms.Padding(2);
            this.rbDomainUser.Name = "rbDomainUser";
            this.rbDomainUser.Size = new System.Drawing.Size(84, 20);
            this.rbDomainUser.TabIndex = 6;
            this.rbDomainUser.Text = "Domain User";
            this.rbDomainUser.UseVisualStyleBackColor = true;
            this.rbDomainUser.CheckedChanged += new System.EventHandler(this.RbUsertypeCheckedChanged);
            // 
            // txtServer
            // 
            this.txtServer.Location = new System.Drawing.Point(112, 140);
            this.txtServer.Name = "txtServer";
            this.txtServer.Size = new System.Drawing.Size(278, 20);
            this.txtServer.TabIndex = 9;
            this.txtServer.TextChanged += new System.EventHandler(this.Txtaangepast);
            // 
            // label2
            // 
            this.label2.Location = new System.Drawing.Point(11, 140);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(94, 20);
            this.label2.TabIndex = 8;
            this.label2.Text = "Server";
            this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // txtDbUser
            // 
            this.txtDbUser.Location = new System.Drawing.Point(112, 165);
            this.txtDbUser.Margin = new System.Windows.Forms.Padding(2);
            this.txtDbUser.Name = "txtDbUser";
            this.txtDbUser.Size = new System.Drawing.Size(71, 20);
            this.txtDbUser.TabIndex = 11;
            // 
            // lbldbUser
            // 
            this.lbldbUser.Location = new System.Drawing.Point(11, 165);
            this.lbldbUser.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.lbldbUser.Name = "lbldbUser";
            this.lbldbUser.Size = new System.Drawing.Size(94, 20);
            this.lbldbUser.TabIndex = 10;
            this.lbldbUser.Text = "Database User";
            this.lbldbUser.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // btndbversion
            // 
            this.btndbversion.Enabled = false;
            this.btndbversion.Location = new System.Drawing.Point(112, 190);
            this.btndbversion.Name = "btndbversion";
            this.btndbversion.Size = new System.Drawing.Size(104, 24);
            this.btndbversion.TabIndex = 12;
            this.btndbversion.Text = "Haal DB versie op";
            this.btndbversion.UseVisualStyleBackColor = true;
            this.btndbversion.Click += new System.EventHandler(this.BtnGetDbversionClick);
            // 
            // txtdbversie
            // 
            this.txtdbversie.Location = new System.Drawing.Point(112, 220);
            this.txtdbversie.Name = "txtdbversie";
            this.txtdbversie.ReadOnly = true;
            this.txtdbversie.RejectInputOnFirstFailure = true;
            this.txtdbversie.Size = new System.Drawing.Size(70, 20);
            this.txtdbversie.TabIndex = 14;
            // 
            // lbldbversie
            // 
            this.lbldbversie.Location = new System.Drawing.Point(11, 219);
            this.lbldbversie.Name = "lbldbversie";
            this.lbldbversie.Size = new System.Drawing.Size(94, 20);
            this.lbldbversie.TabIndex = 13;
            this.lbldbversie.Text = "Database versie";
            this.lbldbversie.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // btnUpgrade
            // 
            this.btnUpgrade.Enabled = false;
            this.btnUpgrade.Location = new System.Drawing.Point(112, 246);
            this.btnUpgrade.Name = "btnUpgrade";
            this.btnUpgrade.Size = new System.Drawing.Size(90, 24);
            this.btnUpgrade.TabIndex = 19;
            this.btnUpgrade.Text = "Upgrade";
            this.btnUpgrade.UseVisualStyleBackColor = true;
            this.btnUpgrade.Click += new System.EventHandler(this.BtnUpgradeClick);
            // 
            // SqlPanel
            // 
            this.SqlPanel.Controls.Add(this.lblpass);
            this.SqlPanel.Controls.Add(this.txtRootPass);
            this.SqlPanel.Controls.Add(this.lblroot);
            this.SqlPanel.Controls.Add(this.txtroot);
            this.SqlPanel.Location = new System.Drawing.Point(2, 88);
            this.SqlPanel.Name = "SqlPanel";
            this.SqlPanel.Size = new System.Drawing.Size(413, 46);
            this.SqlPanel.TabIndex = 7;
            // 
            // lblpass
            // 
            this.lblpass.Location = new System.Drawing.Point(10, 26);
            this.lblpass.Name = "lblpass";
            this.lblpass.Size = new System.Drawing.Size(94, 20);
            this.lblpass.TabIndex = 2;
            this.lblpass.Text = "Wachtwoord";
            this.lblpass.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // txtRootPass
            // 
            this.txtRootPass.Location = new System.Drawing.Point(110, 26);
            this.txtRootPass.Name = "txtRootPass";
            this.txtRootPass.Size = new System.Drawing.Size(278, 20);
            this.txtRootPass.TabIndex = 3;
            this.txtRootPass.UseSystemPasswordChar = true;
            this.txtRootPass.TextChanged += new System.EventHandler(this.Txtaangepast);
            // 
            // lblroot
            // 
            this.lblroot.Location = new System.Drawing.Point(10, 0);
            this.lblroot.Name = "lblroot";
            this.lblroot.Size = new System.Drawing.Size(94, 20);
            this.lblroot.TabIndex = 0;
            this.lblroot.Text = "Root user";
            this.lblroot.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // txtroot
            // 
            this.txtroot.Location = new System.Drawing.Point(110, 0);
            this.txtroot.Name = "txtroot";
            this.txtroot.Size = new System.Drawing.Size(278, 20);
            this.txtroot.TabIndex = 1;
            this.txtroot.TextChanged += new System.EventHandler(this.Txtaangepast);
            this.txtroot.Leave += new System.EventHandler(this.TxtrootLeave);
            // 
            // DataBaseUpgrade
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(581, 280);
            this.Controls.Add(this.SqlPanel);
            this.Controls.Add(this.btnUpgrade);
            this.Controls.Add(this.lbldbversie);
            this.Controls.Add(this.txtdbversie);
            this.Controls.Add(this.btndbversion);
            this.Controls.Add(this.lbldbUser);
            this.Controls.Add(this.txtDbUser);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.txtServer);
            this.Controls.Add(this.rbDomainUser);
            this.Controls.Add(this.rbSQLUser);
            this.Controls.Add(this.lblLoginType);
            this.Controls.Add(this.txtDBNaam);
            this.Controls.Add(this.txtKlantnaam);
            this.Controls.Add(this.lblDBnaam);
            this.Controls.Add(this.label1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MinimumSize = new System.Drawing.Size(584, 311);
            this.Name = "DataBaseUpgrade";
            this.Text = "Database-upgrade";
            this.Shown += new System.EventHandler(this.OnShown);
            this.SqlPanel.ResumeLayout(false);
            this.SqlPanel.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /// <summary>
        /// Reads the file version resource of the running assembly.
        /// </summary>
        public static string GetAssemblyFileVersion()
        {
            var versioninfo = FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location);
            return versioninfo.FileVersion;
        }

        /// <summary>
        /// Reads blacklist.json beside the executable, matching property names regardless of case,
        /// so "blacklist" and "Blacklist" both bind.
        /// </summary>
        private void SetBlacklist()
        {
            var json = File.ReadAllText(Path.Combine(Application.StartupPath, "blacklist.json"));
            var options = new JsonSerializerOptions()
            {
                PropertyNameCaseInsensitive = true
            };

            SavedBlacklist = JsonSerializer.Deserialize<BlacklistJson>(json, options).Blacklist;
        }

        /// <summary>
        /// Runs a query on the shared connection and returns its open reader, which the caller must
        /// close before the next query. Any failure shows the message and returns false with a null
        /// reader and command, so callers test success before touching the reader.
        /// </summary>
        private (bool success, SqlDataReader sqlDataReader, SqlCommand sqlCommando) ExecuteQuery(string query)
        {
            try
            {
                var command = new SqlCommand(query, sqlConnection);
                var reader = command.ExecuteReader();
                return (true, reader, command);
            }
            catch (Exception ex)
            {
                ShowMessageBox(ex.Message);
                return (false, null, null);
            }
        }

        /// <summary>
        /// Runs a whole script file on the already open connection. SMO's ExecuteNonQuery splits
        /// the text on GO batch separators, which a plain SqlCommand would not. A failure is logged
        /// with the inner exception's message when there is one and reported as false; success is
        /// logged too.
        /// </summary>
        private bool ExecuteScript(string file)
        {
            // Use SMO (SQL Management Objects) to run the script on the open connection
            var smoServer = new Server(new ServerConnection(sqlConnection));
            try
            {
                var queryString = File.ReadAllText(file);
                smoServer.ConnectionContext.ExecuteNonQuery(queryString);
            }
            catch (Exception ex)
            {
                Log.Error("Error executing script: " + file);
                Log.Error((ex.InnerException ?? ex).Message);
                return false;
            }

            Log.Info("Executed script: " + file);
            return true;
        }

        /// <summary>
        /// Runs osql.exe from the executable's folder with the saved connection values, in one of
        /// two modes. With a command, it passes -Q and handles output through DbOutputDataReceived,
        /// returning false on exceptions. With only a file name, it passes -i, writes the file's
        /// text and then quit to standard input, and throws when osql exits with a non-zero code.
        /// </summary>
        private bool ExecuteSqlScript(string command, string filename = "")
        {
            var succes = true;

            Log.Info("update MSSQL database");

            using var p = new Process();
            p.StartInfo.WorkingDirectory = Application.StartupPath;
            p.StartInfo.FileName = Path.Combine(p.StartInfo.WorkingDirectory, Exebestand);
            p.StartInfo.CreateNoWindow = true;
            p.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
            p.StartInfo.UseShellExecute = false;
            p.StartInfo.RedirectStandardOutput = true;
            p.StartInfo.RedirectStandardError = true;
            var arguments = new StringBuilder();
            // A copy of the arguments for the log, with the password replaced by asterisks.
            var debugArguments = new StringBuilder();
            if (!string.IsNullOrEmpty(server))
            {
                arguments.AppendFormat("-S {0} ", server);
                debugArguments.AppendFormat("-S {0} ", server);
            }

            if (!string.IsNullOrEmpty(database))
            {
                arguments.AppendFormat("-d {0} ", database);
                debugArguments.AppendFormat("-d {0} ", database);
            }

            if (windowsUser)
            {
                arguments.AppendFormat("-E ");
                debugArguments.AppendFormat("-E ");
            }

            if (!string.IsNullOrEmpty(user) && !windowsUser)
            {
                arguments.AppendFormat("-U {0} ", user);
                debugArguments.AppendFormat("-U {0} ", user);
            }

            if (!string.IsNullOrEmpty(password) && !windowsUser)
            {
                arguments.AppendFormat("-P {0} ", password);
                debugArguments.AppendFormat("-P {0} ", "*****");
            }

            if (!string.IsNullOrEmpty(command))
            {
                arguments.AppendFormat("-Q\"{0}\" ", command);
                debugArguments.AppendFormat("-Q\"{0}\" ", command);
                arguments.AppendFormat("-r -b ");
                debugArguments.AppendFormat("-r -b ");
            }

            if (!string.IsNullOrEmpty(filename))
            {
                p.StartInfo.RedirectStandardInput = true;
                arguments.AppendFormat("-i ");
                debugArguments.AppendFormat("-i ");
                arguments.AppendFormat("-m-1 ");
                debugArguments.AppendFormat("-m-1 ");
            }

            // -l 30 sets the login timeout in seconds.
            arguments.AppendFormat("-l 30 ");
            debugArguments.AppendFormat("-l 30 ");
            p.StartInfo.Arguments = arguments.ToString();
            Log.InfoFormat("Run Script {3}:\n Executing: '{0}' with args '{1}' in working dir '{2}'",
                p.StartInfo.FileName, debugArguments, p.StartInfo.WorkingDirectory, Path.GetFileName(filename));

            // Without a command, stdout lines only go to the log.
            if (string.IsNullOrEmpty(command))
            {
                try
                {
                    p.OutputDataReceived += POutputDataReceived;
                    StartProcess(p);
                    // The script goes through standard input, so the process must be started
                    // first; quit ends the osql session, so WaitForExit returns.
                    if (!string.IsNullOrEmpty(filename))
                    {
                        FileStream stream = null;
                        try
                        {
                            stream = File.OpenRead(filename);
                            using (StreamReader reader = new StreamReader(stream))
                            {
                                p.StandardInput.WriteLine(reader.ReadToEnd());
                            }
                        }
                        finally
                        {
                            stream?.Dispose();
                        }

                        p.StandardInput.WriteLine("quit");
                    }

                    p.WaitForExit();
                    if (p.ExitCode != 0)
                    {
                        Log.Error("SQL Command failed. " + p.StartInfo.Arguments);
                        throw new MethodAccessException(SqlCommandFailed);
                    }
                }
                finally
                {
                    // Handlers are detached on every path, including when a non-zero exit code
                    // throws.
                    UnregisterProcessEvents(p);
                }
            }
            else
            {
                try
                {
                    // Counter and buffer are reset so that DbOutputDataReceived checks the third
                    // line of this run.
                    msTeller = 0;
                    outputDataReceivedStringBuilder = new StringBuilder();
                    p.OutputDataReceived += DbOutputDataReceived;
                    StartProcess(p);
                    p.WaitForExit();
                    if (!p.HasExited)
                    {
                        Log.Error("process niet normaal afgesloten");
                        succes = false;
                    }
                }
                catch (Exception ex)
                {
                    ShowMessageBox(ex.Message);
                    // The message for a missing osql.exe gets its own exit code; any other failure
                    // counts as a script error.
                    if (ex.Message == "The system cannot find the file specified")
                    {
                        Program.SetExitValue(ExitCodes.OSQLFileNotFound, this.arguments);
                    }
                    else
                    {
                        Program.SetExitValue(ExitCodes.ErrorExecutingScript, this.arguments);
                    }

                    Log.Error(ex.Message);
                    succes = false;
                }
                finally
                {
                    UnregisterProcessEvents(p);
                }
            }

            return succes;
        }

        /// <summary>
        /// Removes all three output handlers, whichever mode attached them; removing a handler that
        /// was not attached has no effect.
        /// </summary>
        private void UnregisterProcessEvents(Process p)
        {
            p.OutputDataReceived -= POutputDataReceived;
            p.OutputDataReceived -= DbOutputDataReceived;
            p.ErrorDataReceived -= PErrorDataReceived;
        }

        /// <summary>
        /// The error handler is attached before Start, and asynchronous reading of both streams
        /// begins after it; reading both redirected streams keeps osql from blocking on a full
        /// pipe.
        /// </summary>
        private void StartProcess(Process p)
        {
            p.ErrorDataReceived += PErrorDataReceived;
            p.Start();
            p.BeginErrorReadLine();
            p.BeginOutputReadLine();
        }

        /// <summary>
        /// Called on a thread-pool thread for each stderr line; any non-empty line is shown and
        /// logged, and marks the run as failed.
        /// </summary>
        private void PErrorDataReceived(object sender, DataReceivedEventArgs e)
        {
            if (string.IsNullOrEmpty(e.Data)) return;
            ShowMessageBox("StdErr: " + e.Data);
            Log.ErrorFormat(@"StdErr: {0}", e.Data);
            error = true;
        }

        /// <summary>
        /// Logs each non-empty stdout line and clears error, so a stdout line arriving after a
        /// stderr line leaves the flag false.
        /// </summary>
        private void POutputDataReceived(object sender, DataReceivedEventArgs e)
        {
            if (string.IsNullOrEmpty(e.Data)) return;
            Log.InfoFormat(@"StdOut: {0}", e.Data);
            error = false;
        }

        /// <summary>
        /// A null line means the stream has ended and is not counted, while empty lines are
        /// counted. The third line must parse as an int, which is stored in parsedValue; otherwise
        /// the run is marked failed and the collected output is reported. Any line mentioning
        /// server does not exist sets its own exit code.
        /// </summary>
        private void DbOutputDataReceived(object sender, DataReceivedEventArgs e)
        {
            if (e.Data == null)
            {
                return;
            }

            if (!string.IsNullOrEmpty(e.Data))
            {
                outputDataReceivedStringBuilder.Append(e.Data);
                Log.InfoFormat(@"StdOut: {0}", e.Data);
                if (e.Data.ToLower().Contains("server does not exist"))
                {
                    Program.SetExitValue(ExitCodes.ServerDoesNotExist, arguments);
                }
            }

            msTeller++;
            if (msTeller == 3)
            {
                if (int.TryParse(e.Data, out parsedValue)) error = false;
                else
                {
                    error = true;
                    Program.SetExitValue(ExitCodes.ErrorReadingVersionNumber, arguments);
                    var msg = string.Format("Fout Bij uitlezen versienummer Database{0}", outputDataReceivedStringBuilder);
                    ShowMessageBox(msg);
                    Log.Error(msg);
                }
            }
        }

        /// <summary>
        /// In automode both buttons are pressed in code when the form first shows; Upgrade only
        /// when the version check left the form ready for it, otherwise the run ends. Dialogs are
        /// suppressed, and the sysadmin question counts as "no".
        /// </summary>
        private void RunAutoMode(object sender, EventArgs e)
        {
            if (!arguments.Automode)
            {
                return;
            }

            BtnGetDbversionClick(sender, e);
            if (State == States.readyForUpgrade) BtnUpgradeClick(sender, e);
            else OperationFinished();
        }

        /// <summary>
        /// Runs on the worker thread for one script. It returns at once when the run has finished,
        /// or in postUpgrade when no script has run yet. It fills in the placeholders, writes the
        /// result under the script's file name in the temp folder, and runs that copy through
        /// ExecuteScript. Any failure sets error, logs the version being applied as (partly)
        /// failed, and moves the state field to postUpgrade, so the completion handler ends the run
        /// without post-update.sql.
        /// </summary>
        private void ZoekVervangVoerUit(string updatebestand)
        {
            switch (State)
            {
                case States.finished:
                    return;
                case States.postUpgrade:
                    if (!geupdate)
                        return;
                    break;
            }

            // An empty path throws before anything is read.
            if (string.IsNullOrEmpty(updatebestand)) throw new ArgumentNullException("updatebestand");
            var queries = string.Empty;

            // If reading the file fails, the message is shown and the script counts as failed, so
            // the run ends below.
            try
            {
                queries = File.ReadAllText(updatebestand);
                // #USER# is always replaced with the database user from the form, as read when the
                // upgrade started. #DATABASENAAM# is replaced only outside automode, so in automode
                // the script text keeps that placeholder.
                queries = queries.Replace("#USER#", dbUser.Trim());
                if (!arguments.Automode)
                {
                    queries = queries.Replace("#DATABASENAAM#", database.Trim());
                }
            }
            catch (Exception ex)
            {
                ShowMessageBox(ex.Message);
                Log.Error(ex.Message);
                error = true;
            }

            try
            {

                // The temp copy leaves the shipped script unchanged; a later script with the same
                // file name overwrites it.
                string tempScriptPath = Path.Combine(Path.GetTempPath(), Path.GetFileName(updatebestand));
                File.WriteAllText(tempScriptPath, queries);
                var success = ExecuteScript(tempScriptPath);
                if (!success)
                {
                    throw new MethodAccessException(SqlCommandFailed);
                }
            }
            catch (ArgumentException ex)
            {
                Log.Error(ex.Message);
                ShowMessageBox(ex.Message);
                error = true;
            }
            catch (Exception ex)
            {
                ShowMessageBox(ex.Message);
                Log.Error(ex.Message);
                error = true;
            }
            finally
            {
                // On success, only post-update.sql logs the final version.
                if (!error)
                {
                    if (state == States.postUpgrade)
                    {
                        Log.Info(string.Format("Database {0} succesvol geupdate naar versie {1}", database, dbVersie));
                    }
                }
                else
                {
                    Log.Error(string.Format("Database {0} updaten naar versie {1} (gedeeltelijk) mislukt",
                        database, dbVersie));
                    Program.SetExitValue(ExitCodes.ErrorExecutingScript, arguments);
                    // Writing the field skips EnableDisableControls, which would touch controls
                    // from the worker thread.
                    state = States.postUpgrade;
                }
            }
        }

        /// <summary>
        /// Runs on a thread-pool thread; the argument is the upgradeFile passed by DoUpgrade.
        /// </summary>
        private void BackgroundWorker1DoWork(object sender, DoWorkEventArgs e)
        {
            ZoekVervangVoerUit(e.Argument.ToString());
        }

        /// <summary>
        /// Raised after each script, and geupdate is set even when the script failed. In upgrading
        /// the chain continues. In postUpgrade, reached after post-update.sql or after a failure,
        /// the run ends. Initialized throws, and the remaining states do nothing.
        /// </summary>
        private void BackgroundWorker1RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            geupdate = true;
            switch (State)
            {
                case States.upgrading:
                    ScriptExecuted();
                    break;
                case States.initialized:
                    throw new InvalidOperationException();
                case States.postUpgrade:
                    OperationFinished();
                    break;
            }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        private System.ComponentModel.IContainer components;
        private System.ComponentModel.BackgroundWorker bgWorker;
        private System.Windows.Forms.ToolTip toolTip1;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label lblDBnaam;
        private System.Windows.Forms.TextBox txtKlantnaam;
        private System.Windows.Forms.TextBox txtDBNaam;
        private System.Windows.Forms.Label lblLoginType;
        private System.Windows.Forms.RadioButton rbSQLUser;
        private System.Windows.Forms.RadioButton rbDomainUser;
        private System.Windows.Forms.TextBox txtServer;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TextBox txtDbUser;
        private System.Windows.Forms.Label lbldbUser;
        private System.Windows.Forms.Button btndbversion;
        private System.Windows.Forms.MaskedTextBox txtdbversie;
        private System.Windows.Forms.Label lbldbversie;
        private System.Windows.Forms.Button btnUpgrade;
        private System.Windows.Forms.Panel SqlPanel;
        private System.Windows.Forms.Label lblpass;
        private System.Windows.Forms.TextBox txtRootPass;
        private System.Windows.Forms.Label lblroot;
        private System.Windows.Forms.TextBox txtroot;
    }
}
