using HPAppUpdate;
using Newtonsoft.Json.Linq;
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace HPAppUpdate.Tests
{
    // Runs under the README's test command: stubs/bin first on PATH, MONO_IOMAP=all, an X display.
    public class MainFormTests
    {
        private static readonly string Here = AppDomain.CurrentDomain.BaseDirectory;
        private static readonly string LogFile = Path.Combine(Here, "HPAppUpdate.log");

        private static string NewMachine()
        {
            string machine = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Process.Start("sh", $"{Path.Combine(Here, "../../../../stubs/new-machine")} {machine}").WaitForExit();
            // Processes started by Run inherit this variable, so the program under test and the
            // stubs in this process use the same machine.
            Environment.SetEnvironmentVariable("WINDOWS_STANDIN", machine);
            return machine;
        }

        private static string[] Files(string machine)
        {
            return Directory.GetFiles(machine, "*", SearchOption.AllDirectories).OrderBy(f => f).ToArray();
        }

        private static string Run(string args, Action whileRunning = null, int exitCode = 0)
        {
            // The log is deleted first so that the text read afterwards comes only from this run.
            File.Delete(LogFile);
            var info = new ProcessStartInfo("mono", $"HPAppUpdate.exe {args}") { UseShellExecute = false, WorkingDirectory = Here };
            // A fixed LANG keeps the program's language independent of the machine running the
            // tests.
            info.EnvironmentVariables["LANG"] = "en_US.UTF-8";
            using (var process = Process.Start(info))
            {
                whileRunning?.Invoke();
                Assert.True(process.WaitForExit(60000), "the program did not exit");
                Assert.Equal(exitCode, process.ExitCode);
            }
            return File.ReadAllText(LogFile);
        }

        [Fact]
        public void WithoutRemoveExitsAndChangesNothing()
        {
            string machine = NewMachine();
            string[] before = Files(machine);
            // A capitalised "Remove" must leave every file as it was, so only the lower-case word
            // starts removal.
            Run("Remove");
            Assert.Equal(before, Files(machine));
        }

        [Fact]
        public void RemoveDeletesTheTaskTheProductsAndThePackage()
        {
            string machine = NewMachine();
            // Without the helper's service entry, the run takes the "Fusion is missing" path and
            // exits without a toast.
            File.Delete(Path.Combine(machine, "services/HPAppHelperCap"));
            string log = Run("remove");
            Assert.Equal(new[] { "HPAppHelperCap.cs", "HPAppHelperCap.exe" }, Files(machine).Select(Path.GetFileName));
            // Splitting on the marker gives one more piece than it has occurrences, so four pieces
            // means three steps exited with 0.
            Assert.Equal(3, log.Split(new[] { "ExitCode: 0" }, StringSplitOptions.None).Length - 1);
            Assert.Contains("Removed package AD2F1837.HPJumpStart_1.0.0.0_x64__v10z8vjag6ke6", log);
            Assert.Contains("Fusion is missing, exiting", log);
        }

        [Fact]
        public void AFailingStepDoesNotStopTheNext()
        {
            string machine = NewMachine();
            // With the task, package and service gone, the task step fails, yet the msi folder
            // must still be emptied.
            File.Delete(Path.Combine(machine, "tasks/HPJumpStartLaunch"));
            File.Delete(Path.Combine(machine, "packages/AD2F1837.HPJumpStart_v10z8vjag6ke6"));
            File.Delete(Path.Combine(machine, "services/HPAppHelperCap"));
            string log = Run("remove");
            Assert.Contains("ExitCode: 1", log);
            Assert.Empty(Directory.GetFiles(Path.Combine(machine, "msi")));
            Assert.Contains("AD2F1837.HPJumpStart_v10z8vjag6ke6 does not exist", log);
        }

        [Fact]
        public void ExitsWithoutToastForAnOlderHelperAnInstalledAppOrAnError()
        {
            // A missing helper is the path of RemoveDeletesTheTaskTheProductsAndThePackage.
            string machine = NewMachine();
            File.WriteAllText(Path.Combine(machine, "services/HPAppHelperCap"), $"\"{Path.Combine(Here, "HPAppUpdate.exe")}\"");
            Assert.Contains("or unsupported fusion, exiting, fusion version:1.0.0.0", Run("remove"));

            machine = NewMachine();
            File.WriteAllText(Path.Combine(machine, "packages/AD2F1837.myHP_v10z8vjag6ke6"), "AD2F1837.myHP_2.0.0.0_x64__v10z8vjag6ke6");
            Assert.Contains("myHP App is already installed:AD2F1837.myHP_2.0.0.0_x64__v10z8vjag6ke6", Run("remove"));

            NewMachine();
            string translations = Path.Combine(Here, "translations");
            // The finally block moves the folder back, so later tests still find the translations.
            Directory.Move(translations, translations + ".moved");
            try
            {
                Assert.Contains("ERROR System.IO.DirectoryNotFoundException", Run("remove", exitCode: 1));
            }
            finally
            {
                Directory.Move(translations + ".moved", translations);
            }
        }

        [Theory]
        [InlineData("fr-FR", "fr-FR")]
        [InlineData("de-DE", "en-US")]
        public void ShowsTheToastInTheUsersLanguage(string language, string shown)
        {
            NewMachine();
            // The stub's GlobalizationPreferences reads this culture; a language without a
            // translation falls back to en-US.
            Thread.CurrentThread.CurrentUICulture = new CultureInfo(language);
            JToken texts = JObject.Parse(File.ReadAllText(Path.Combine(Here, "translations/HPAppUpdate.json")))[shown]["translation"];
            using (new MainForm(new[] { "remove" }))
            {
                // The toast window exists only after pending messages are processed.
                Application.DoEvents();
                Form toast = Application.OpenForms.Cast<Form>().Single(form => form.Text == (string)texts["title"]);
                // Controls[0] is the stub's panel, which holds the texts first and then the
                // buttons in order.
                string[] shownTexts = toast.Controls[0].Controls.Cast<Control>().Select(control => control.Text).ToArray();
                Assert.Equal(new[] { "title", "message", "yes", "no" }.Select(key => (string)texts[key]), shownTexts);
                toast.Close();
            }
            // Pumping once more lets the closed windows go away before the next test.
            Application.DoEvents();
        }

        [Fact]
        public void AnsweringNoExitsWithoutInstalling()
        {
            NewMachine();
            string log = Run("remove", () =>
            {
                // --sync blocks until a visible window named exactly "No" exists and prints its
                // id.
                string button = Process.Start(new ProcessStartInfo("xdotool", "search --sync --onlyvisible --name ^No$") { UseShellExecute = false, RedirectStandardOutput = true }).StandardOutput.ReadLine();
                Process.Start("xdotool", $"mousemove --window {button} 5 5 click 1").WaitForExit();
            });
            Assert.Contains("NOT Installing myHP", log);
        }

        [Fact]
        public void GetServicePathUnquotesAndEscapesTheName()
        {
            string machine = NewMachine();
            Assert.Equal(Path.Combine(machine, "HPAppHelperCap.exe"), MainForm.GetServicePath("HPAppHelperCap"));
            File.WriteAllText(Path.Combine(machine, "services/O'x"), "\"/opt/O'x/service.exe\"");
            Assert.Equal("/opt/O'x/service.exe", MainForm.GetServicePath("O'x"));
            // An unknown service name gives an empty string, not null.
            Assert.Equal("", MainForm.GetServicePath("Unknown"));
        }
    }
}
