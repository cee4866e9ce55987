using log4net;
using Microsoft.Toolkit.Uwp.Notifications;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Management;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Forms;
using Windows.Management.Deployment;
using Windows.System.UserProfile;

namespace HPAppUpdate
{
    public class MainForm : Form
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private const string FUSION_SERVICE_NAME = "HPAppHelperCap";

        private System.ComponentModel.IContainer components;
        private Dictionary<string, string> content = new Dictionary<string, string>(); //Initialize dictionary with content
        string FUSION_MIN_VERSION_FOR_MYHP;
        string MYHP_URL;

        #region init
        /// <summary>
        /// Constructor
        /// </summary>
        public MainForm(string[] args)
        {
            InitializeComponent();
            // Off-screen, hidden from the taskbar and fully transparent, so the form runs without
            // anything visible.
            this.Location = new System.Drawing.Point(-10000, -10000); // To open it off-screen
            this.ShowInTaskbar = false;
            this.Opacity = 0;

            // This is an exact, case-sensitive match on a whole argument. Without it, the process
            // exits before any removal step.
            if (args.Contains("remove"))
            {
                try
                {
                    UninstallApps(null, null).ContinueWith(task =>
                    {
                        log.Error(task.Exception.InnerException);
                        Environment.Exit(1);
                    }, TaskContinuationOptions.OnlyOnFaulted);
                }
                catch (Exception exp)
                {
                    // A failing log call is swallowed so the constructor never throws from here.
                    try
                    {
                        log.Error(exp);
                    }
                    catch
                    {
                    }
                }
            }
            else
            {
                Environment.Exit(0);
            }
        }

        public static string GetServicePath(string serviceName)
        {
            var path = string.Empty;
            try
            {
                // Backslashes are escaped before quotes so the added quote escapes are not
                // doubled. For example, O'x becomes O\'x inside the quoted WMI key.
                string escapedName = serviceName?.Replace("\\", "\\\\").Replace("'", "\\'");
                ManagementObject service = new ManagementObject("Win32_Service.Name='" + escapedName + "'");
                service.Get();
                if (service != null)
                    path = service["PathName"]?.ToString().Trim('"');
            }
            catch(Exception exp)
            {
                // An unknown service or any other WMI failure gives an empty path, never an
                // exception.
                log.Error("Error in GetServicePath() : " + exp.Message);
                path = string.Empty;
            }
            return path;
        }
        internal static Version GetInstalledFusionversion()
        {
            Version version = null;
            try
            {
                // A missing or unreadable service file leaves the result null, which the caller
                // treats as the helper being absent.
                FileVersionInfo versionInfo = FileVersionInfo.GetVersionInfo(GetServicePath(FUSION_SERVICE_NAME));
                if (versionInfo != null && !string.IsNullOrWhiteSpace(versionInfo.FileVersion) && Version.TryParse(versionInfo.FileVersion, out version))
                {
                    log.Info($"Found fusion version: {version.ToString()}");
                }
            }
            catch (Exception ex)
            {
                log.Error("While getting fusion version got :: " + ex.Message);
            }
            return version;
        }

        #endregion init
        #region execute processes
        private static void ExecuteCommand(string command)
        {

            log.Debug($"Command: {command}");
                // The command string is parsed by cmd /c. The exit code is only logged, never
                // checked, so a failed step never stops the steps after it.
                var process = System.Diagnostics.Process.Start(new ProcessStartInfo
            {
                FileName = "cmd.exe",
                Arguments = "/c " + command,
                CreateNoWindow = true,
                UseShellExecute = false,
                RedirectStandardError = true,
                RedirectStandardOutput = true
            });
            process.WaitForExit();
            string output = process.StandardOutput.ReadToEnd();
            string error = process.StandardError.ReadToEnd();
            log.Info($"output>>{(string.IsNullOrEmpty(output) ? "(none)" : output)}");
            log.Error($"error>>{(string.IsNullOrEmpty(error) ? "(none)" : error)}");
            log.Info($"ExitCode: {process.ExitCode}");
            process.Close();
        }
        #endregion execute processes

        /// <summary>
        /// Uninstall jumpstart, reqired for OMEN jumpstart switch
        /// </summary>
        private async Task UninstallApps(object sender, EventArgs e)
        {
            MYHP_URL = Settings1.Default.MYHP_URL;
            FUSION_MIN_VERSION_FOR_MYHP = Settings1.Default.FUSION_MIN_VERSION_FOR_MYHP;
            string HPAppUpdateVersion = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString();
            log.Info("=========STARTED :" + HPAppUpdateVersion + "============");
            ExecuteCommand("schtasks /delete /tn HPJumpStartLaunch /f");
            ExecuteCommand("msiexec.exe /x {016FBF6D-AEDE-4D33-87B4-DF6815EF674A} /quiet");
            ExecuteCommand("msiexec.exe /x {35556CCA-F14E-48F3-93F4-E29C4B3DBE30} /quiet");
            // The handler is attached before any toast is shown. Either button ends the process
            // here, and on the toast path nothing else exits, so the hidden form keeps running
            // until the user answers.
            ToastNotificationManagerCompat.OnActivated += ToastArgs =>
            {

                ToastArguments args = ToastArguments.Parse(ToastArgs.Argument);
                if (args["action"] == "yes")
                {
                    log.Info("Installing myHP");
                    Process.Start(new ProcessStartInfo(MYHP_URL) { UseShellExecute = true });
                }
                else
                {
                    log.Info("NOT Installing myHP");
                }
                Environment.Exit(0);
            };
            var pm = new PackageManager();
            // An empty user SID means the current user. The package is looked up by family name,
            // and only the first match is used.
            Windows.ApplicationModel.Package package = pm.FindPackagesForUser("", "AD2F1837.HPJumpStart_v10z8vjag6ke6").FirstOrDefault();
            if (package != null)
            {
                log.Info("Found package " + package.Id.FullName);
                // The removal is awaited, so the helper version check and the toast come only
                // after it completes.
                await pm.RemovePackageAsync(package.Id.FullName);
                log.Info("Removed package " + package.Id.FullName);
            }
            else
            {
                log.Info("AD2F1837.HPJumpStart_v10z8vjag6ke6 does not exist ");
            }
            //Installing myhp shows notification to install 
            
            Version version = GetInstalledFusionversion();
            if (version != null)
            {
                log.Info("Found fusion version: " + version.ToString());
                Windows.ApplicationModel.Package myHPPackage = pm.FindPackagesForUser("", "AD2F1837.myHP_v10z8vjag6ke6").FirstOrDefault();
                // Version compares field by field, and an omitted field counts as lower than zero.
                // So an installed 1.40.2695.0 meets the default minimum 1.40.2695, while
                // 1.40.2694.9 does not. A minimum setting that fails to parse throws here.
                if (myHPPackage == null && version != null && version >= new Version(FUSION_MIN_VERSION_FOR_MYHP))
                {
                    log.Info("Found supported Fusion for myHP, minVersion:" + FUSION_MIN_VERSION_FOR_MYHP);
                    new ToastContentBuilder()
                        .AddText(GetLocalizedMessage("title"))
                        .AddText(GetLocalizedMessage("message"))
                        .AddButton(new ToastButton().SetContent(GetLocalizedMessage("yes")).AddArgument("action", "yes").SetBackgroundActivation())
                        .AddButton(new ToastButton().SetContent(GetLocalizedMessage("no")).AddArgument("action", "no").SetBackgroundActivation())
                        .Show();
                }
                else
                {
                    log.Info("myHP App is already installed:" + myHPPackage?.Id.FullName + " or unsupported fusion, exiting, fusion version:" + version?.ToString() + ", minVersion:" + FUSION_MIN_VERSION_FOR_MYHP);
                    Environment.Exit(0);
                }

            }
            else
            {
                log.Info("Fusion is missing, exiting");
                Environment.Exit(0);
            }

        }

        #region UI
        /// <summary>
        /// Get OS locale
        /// </summary>
        /// <returns></returns>
        public string GetLocale()
        {
            log.Debug("Locale:" + GlobalizationPreferences.Languages[0]);
            // The first preferred language tag, such as en-US, is the key into the translations
            // file.
            return GlobalizationPreferences.Languages[0];
        }
        /// <summary>
        /// Gets content/value of the key in current locale
        /// </summary>
        /// <param name="key">"title", "message", "yes", "no"</param>
        /// <returns></returns>
        private string GetLocalizedMessage(string key)
        {
            // Read JSON Translation
            JToken token = null;
            // The first miss fills all four keys at once from one file read. If neither the user's
            // language nor en-US is in the file, nothing is cached and the lookup throws
            // KeyNotFoundException.
            if (!(content.ContainsKey(key)))
            {
                string locale = GetLocale();
                log.Debug("content cache NOT containing key:" + key);
                log.Debug("Locale:" + locale);
                // The file is resolved from the executable's folder, so the working directory does
                // not matter.
                string filePath = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), @"translations\HPAppUpdate.json");
                JObject res = JObject.Parse(File.ReadAllText(filePath));// Read JSON Translation
                if (res != null) //Check if locale exists in translation file
                {
                    // The tag must match a top-level property exactly. There is no fallback to a
                    // shorter tag before en-US.
                    token = res[locale];
                }
                if ((token != null) && (token["translation"] != null)) //if locale exists 
                {
                    // Each locale entry must hold all four strings; a missing one throws here.
                    content["yes"] = token["translation"]["yes"].ToString(); // Get values and store them in the cache
                    content["no"] = token["translation"]["no"].ToString();
                    content["message"] = token["translation"]["message"].ToString();
                    content["title"] = token["translation"]["title"].ToString();
                    log.Debug("Stored item in Dictionary");
                }
                else
                {
                    log.Debug("Falling back to en-US");
                    token = res["en-US"];
                    if ((token != null) && (token["translation"] != null)) //if locale exists 
                    {
                        content["yes"] = token["translation"]["yes"].ToString(); // Get values and store them in the cache
                        content["no"] = token["translation"]["no"].ToString();
                        content["message"] = token["translation"]["message"].ToString();
                        content["title"] = token["translation"]["title"].ToString();
                        log.Debug("Stored item in Dictionary");
                    }
                }
                return content[key]; // Return value for key
            }
            else
            {
                log.Debug("Getting content from cache");
                return content[key]; //If values exist in cache, just return it
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
       
        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(120, 0);
            this.Name = "MainForm";
            this.Text = "Fix Jumpstart";
            this.ResumeLayout(false);
        }
        #endregion UI
    }
}
