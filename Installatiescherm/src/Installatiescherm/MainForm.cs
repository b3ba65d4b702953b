/*
 * Shows a Windows Forms window with four step buttons and a link to the installation manual. Each
 * button handler passes a folder, relative to the launcher's own folder, and an executable name to
 * RunApplication, which starts that program and shows a message box if starting fails. Three of
 * the setup names are built from the shared FileVersion, while the database upgrade tool has a
 * fixed name. The Load handler puts the version in the title, and the link opens the online manual
 * through the shell.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;

namespace Installatiescherm
{
    /// <summary>
    /// Launcher for the four install steps. Each button only starts a setup and returns at once.
    /// Nothing waits for a step to finish or enforces the order, so the "Stap 1" to "Stap 4" labels
    /// are the only ordering.
    /// </summary>
    public class MainForm : Form
    {
        /// <summary>
        /// These folder names are relative, and RunApplication resolves them against
        /// Application.StartupPath, so each setup must ship in a subfolder beside the launcher.
        /// </summary>
        private const string AssetsEnergieFolder = "AssetsEnergie";
        private const string ConnectorFolder = "Connector";
        private const string WoonlastenFolder = "Woonlasten";
        private const string UpdateDb = "database-upgrade.exe";
        private IContainer components;
        private BackgroundWorker backgroundWorker1;
        private ToolTip toolTip1;
        private Label lblBackup;
        private Label lblLees;
        private Button btnInstallAssetsEnergie;
        private Button btnInstallConnector;
        private Button btnDbUpgrade;
        private LinkLabel linkInstallationManual;
        private Button btnWoonlastenWebservice;
        /// <summary>
        /// Path.Combine adds the separator, which gives "AssetsEnergie\Prog" and
        /// "AssetsEnergie\Tools" on Windows.
        /// </summary>
        private readonly string _progFolder = Path.Combine(AssetsEnergieFolder, "Prog");
        private readonly string _toolsFolder = Path.Combine(AssetsEnergieFolder, "Tools");
        private readonly string _woonlastenWebserviceFolder = Path.Combine(WoonlastenFolder, "Woonlasten Webservice");
        /// <summary>
        /// Setup names carry the launcher's own FileVersion, so the packaged setups must be built
        /// with the same version. With the current values this gives
        /// "Assets_Energie_Setup-11.2.26009.2.exe".
        /// </summary>
        private readonly string _assetsEnergieSetup = $"Assets_Energie_Setup-{AssetsEnergieVersion.FileVersion}.exe";
        /// <summary>
        /// The same version rule applies here, and the whole string is used as the file name rather
        /// than split into arguments, so the spaces in it need no quoting.
        /// </summary>
        private readonly string _connectorSetup = $"Gardavik Connector Setup {AssetsEnergieVersion.FileVersion}.exe";
        private readonly string _woonlastenWebSetup = $"Gardavik Woonlasten Webservice-{AssetsEnergieVersion.FileVersion}.exe";

        public MainForm()
        {
            InitializeComponent();
        }

        void MainFormLoad(object sender, EventArgs e)
        {
            // Replaces the designer title with the version, e.g. "Installatiescherm
            // V11.2.26009.2".
            Text = $"Installatiescherm V{AssetsEnergieVersion.FileVersion}";
        }

        void BtnInstallAssetsEnergieClick(object sender, EventArgs e)
        {
            RunApplication(_progFolder, _assetsEnergieSetup);
        }

        /// <summary>
        /// This handler is wired to the "Stap 1" button and runs the fixed-name database upgrade
        /// tool from the Tools folder under AssetsEnergie.
        /// </summary>
        void BtnUpdateClick(object sender, EventArgs e)
        {
            RunApplication(_toolsFolder, UpdateDb);
        }

        void btnInstallConnector_Click(object sender, EventArgs e)
        {
            RunApplication(ConnectorFolder, _connectorSetup);
        }

        private void btnWoonlastenWebservice_Click(object sender, EventArgs e)
        {
            RunApplication(_woonlastenWebserviceFolder, _woonlastenWebSetup);
        }

        private static void RunApplication(string applicationDirectory, string applicationName)
        {
            // The setup and its working folder are anchored at the launcher's folder rather than
            // the current directory, so they are still found when the launcher is started from a
            // shortcut.
            var applicationFolder = Path.Combine(Application.StartupPath, applicationDirectory);
            // With a StartupPath of C:\Install, the connector step resolves to
            // C:\Install\Connector\ followed by the versioned setup name.
            var applicationPath = Path.Combine(applicationFolder, applicationName);

            // In .NET Framework, UseShellExecute defaults to true, so the shell starts the setup
            // and can show its elevation prompt. Disposing releases the handle; the setup runs on.
            using var applicationProcess = new Process {StartInfo = {FileName = applicationPath, WorkingDirectory = applicationFolder}};

            try
            {
                // Start returns as soon as the process is launched, so the handler and the UI
                // never block on the setup.
                applicationProcess.Start();
            }
            catch (Win32Exception win32Ex)
            {
                // Win32Exception covers a missing file or a cancelled elevation prompt. The full
                // path shows which setup was looked for.
                MessageBox.Show(win32Ex.Message + Environment.NewLine + applicationPath);
            }
            catch (Exception otherEx)
            {
                // Any other failure shows only its message, without the path that was tried.
                MessageBox.Show(otherEx.Message);
            }
        }

        private void linkInstallationManual_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            try
            {
                VisitInstallationManualPage();
            }
            catch (Exception ex)
            {
                // The Dutch prefix matches the rest of the UI and puts the exception text on its
                // own line.
                MessageBox.Show($"Fout bij openen installatiehandleiding:{Environment.NewLine}{ex.Message}");
            }
        }

        void VisitInstallationManualPage()
        {
            // The link is marked visited before the browser opens, so it stays marked even if
            // opening fails.
            linkInstallationManual.LinkVisited = true;
            // The shell opens the URL in the default browser. Failures reach the caller's message
            // box.
            Process.Start("https://support.example/support/assets-energie-nta8800/online-help/test/installatie/");
        }

        /// <summary>
        /// The components container owns toolTip1, which was created with it, so disposing the
        /// container also releases the tooltip.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// The buttons stack top to bottom in step order (Y = 114, 165, 216, 270), and TabIndex 3
        /// to 6 follows the same order. Their left and right anchors let them stretch with the
        /// form, and SuspendLayout batches layout until ResumeLayout.
        /// </summary>
        private void InitializeComponent()
        {
            components = new Container();
            var resources = new ComponentResourceManager(typeof(MainForm));
            toolTip1 = new ToolTip(components);
            btnInstallAssetsEnergie = new Button();
            btnInstallConnector = new Button();
            btnDbUpgrade = new Button();
            btnWoonlastenWebservice = new Button();

            backgroundWorker1 = new BackgroundWorker();
            lblBackup = new Label();
            lblLees = new Label();
            linkInstallationManual = new LinkLabel();
            SuspendLayout();

            btnInstallAssetsEnergie.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            btnInstallAssetsEnergie.BackColor = System.Drawing.Color.Transparent;
            btnInstallAssetsEnergie.FlatStyle = FlatStyle.System;
            btnInstallAssetsEnergie.Font = new System.Drawing.Font("Tahoma", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, (byte)(0));
            btnInstallAssetsEnergie.Location = new System.Drawing.Point(12, 165);
            btnInstallAssetsEnergie.Name = "btnInstallAssetsEnergie";
            btnInstallAssetsEnergie.Size = new System.Drawing.Size(499, 45);
            btnInstallAssetsEnergie.TabIndex = 4;
            btnInstallAssetsEnergie.Text = "Stap 2. Installeer Gardavik Assets Energie";
            toolTip1.SetToolTip(btnInstallAssetsEnergie, "Hiermee installeert u de meest recente versie van Gardavik Assets Energie.");
            btnInstallAssetsEnergie.UseVisualStyleBackColor = true;
            btnInstallAssetsEnergie.Click += BtnInstallAssetsEnergieClick;

            btnInstallConnector.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            btnInstallConnector.BackColor = System.Drawing.Color.Transparent;
            btnInstallConnector.FlatStyle = FlatStyle.System;
            btnInstallConnector.Font = new System.Drawing.Font("Tahoma", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, (byte)(0));
            btnInstallConnector.Location = new System.Drawing.Point(12, 216);
            btnInstallConnector.Name = "btnInstallConnector";
            btnInstallConnector.Size = new System.Drawing.Size(499, 45);
            btnInstallConnector.TabIndex = 5;
            btnInstallConnector.Text = "Stap 3. Installeer Gardavik Connector";
            toolTip1.SetToolTip(btnInstallConnector, "Hiermee installeert u de meest recente versie van Gardavik Connector");
            btnInstallConnector.UseVisualStyleBackColor = true;
            btnInstallConnector.Click += btnInstallConnector_Click;

            btnDbUpgrade.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            btnDbUpgrade.BackColor = System.Drawing.Color.Transparent;
            btnDbUpgrade.FlatStyle = FlatStyle.System;
            btnDbUpgrade.Font = new System.Drawing.Font("Tahoma", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, (byte)(0));
            btnDbUpgrade.Location = new System.Drawing.Point(12, 114);
            btnDbUpgrade.Name = "btnDbUpgrade";
            btnDbUpgrade.Size = new System.Drawing.Size(499, 45);
            btnDbUpgrade.TabIndex = 3;
            btnDbUpgrade.Text = "Stap 1. Database upgrade";
            toolTip1.SetToolTip(btnDbUpgrade, "Hiermee kunt u de database updaten naar de meest recente versie." + "\r\n" + "!letop vaak heeft de root user alleen lokale toegang en moet dit op de server uitgevoerd worden");
            btnDbUpgrade.UseVisualStyleBackColor = true;
            btnDbUpgrade.Click += BtnUpdateClick;

            btnWoonlastenWebservice.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            btnWoonlastenWebservice.BackColor = System.Drawing.Color.Transparent;
            btnWoonlastenWebservice.FlatStyle = FlatStyle.System;
            btnWoonlastenWebservice.Font = new System.Drawing.Font("Tahoma", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, (byte)(0));
            btnWoonlastenWebservice.Location = new System.Drawing.Point(12, 270);
            btnWoonlastenWebservice.Name = "btnWoonlastenWebservice";
            btnWoonlastenWebservice.Size = new System.Drawing.Size(499, 45);
            btnWoonlastenWebservice.TabIndex = 6;
            btnWoonlastenWebservice.Text = "Stap 4. Installeer Woonlasten Webservice";
            toolTip1.SetToolTip(btnWoonlastenWebservice, "De NV gegevens in de database worden geconverteerd naar de laatst ondersteunde NV-versie." + "\r\n" + "Om met die gegevens te kunnen blijven werken is Gardavik Assets Energie versie 6.60 nodig.");
            btnWoonlastenWebservice.UseVisualStyleBackColor = true;
            btnWoonlastenWebservice.Click += btnWoonlastenWebservice_Click;

            lblBackup.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            lblBackup.AutoSize = true;
            lblBackup.BackColor = System.Drawing.Color.Transparent;
            lblBackup.Font = new System.Drawing.Font("Microsoft Sans Serif", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, (byte)(0));
            lblBackup.ForeColor = System.Drawing.Color.Red;
            lblBackup.Location = new System.Drawing.Point(12, 9);
            lblBackup.Name = "lblBackup";
            lblBackup.Size = new System.Drawing.Size(498, 18);
            lblBackup.TabIndex = 0;
            lblBackup.Text = "Maak een back-up van uw database voordat u de database-update uitvoert!";
            lblBackup.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;

            lblLees.BackColor = System.Drawing.Color.Transparent;
            lblLees.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, (byte)(0));
            lblLees.ForeColor = System.Drawing.SystemColors.InfoText;
            lblLees.Location = new System.Drawing.Point(12, 28);
            lblLees.Name = "lblLees";
            lblLees.Size = new System.Drawing.Size(507, 52);
            lblLees.TabIndex = 1;
            lblLees.Text = "Lees ook eerst de installatiehandleiding voordat u een update installeert; daarin staat belangrijke informatie betreffende de installatie van deze versie.";

            linkInstallationManual.AutoSize = true;
            linkInstallationManual.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, (byte)(0));
            linkInstallationManual.Location = new System.Drawing.Point(12, 80);
            linkInstallationManual.Name = "linkInstallationManual";
            linkInstallationManual.Size = new System.Drawing.Size(158, 20);
            linkInstallationManual.TabIndex = 2;
            linkInstallationManual.TabStop = true;
            linkInstallationManual.Text = "Installatiehandleiding";
            linkInstallationManual.LinkClicked += linkInstallationManual_LinkClicked;

            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            BackColor = System.Drawing.SystemColors.Window;
            BackgroundImageLayout = ImageLayout.None;
            ClientSize = new System.Drawing.Size(523, 379);
            Controls.Add(btnWoonlastenWebservice);
            Controls.Add(linkInstallationManual);
            Controls.Add(btnInstallAssetsEnergie);
            Controls.Add(btnInstallConnector);
            Controls.Add(btnDbUpgrade);
            Controls.Add(lblLees);
            Controls.Add(lblBackup);
            Icon = (System.Drawing.Icon)resources.GetObject("$this.Icon");
            MaximizeBox = false;
            MinimizeBox = false;
            MinimumSize = new System.Drawing.Size(539, 418);
            Name = "MainForm";
            Text = "Installatiescherm";
            toolTip1.SetToolTip(this, resources.GetString("$this.ToolTip"));
            Load += MainFormLoad;
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
