/*
 * Runs the built langSwitcher against fresh copies of both products' supported_langs.xml files and
 * checks which entries end up marked as the default. LayOutInstall builds a separate temp install
 * for each test, Run starts the switcher there and requires exit code 0, and Defaults reads the
 * result back. Tests share no state, because each works in its own GUID-named folder.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace langSwitcher.Tests
{
    // Each test lays out an install folder from stubs/, puts the built langSwitcher into its
    // langSwitcher/ subfolder and runs it there as its own process, as the installer does.
    public class LangSwitcherTests
    {
        private const string PartyPrint = "PartyPrint/Res/supported_langs.xml";
        private const string HotFolder = "Hot Folder/Res/supported_langs.xml";

        private static string LayOutInstall()
        {
            // Walks up from the test output folder until a parent holds stubs/. At the root
            // GetDirectoryName returns null, and Path.Combine then throws.
            string stubs = AppContext.BaseDirectory;
            while (!Directory.Exists(Path.Combine(stubs, "stubs")))
            {
                stubs = Path.GetDirectoryName(stubs);
            }
            stubs = Path.Combine(stubs, "stubs");
            // The "N" GUID gives each test its own folder, so one test's edits never reach
            // another.
            string install = Path.Combine(Path.GetTempPath(), "langSwitcher-" + Guid.NewGuid().ToString("N"));
            foreach (string file in new[] { PartyPrint, HotFolder })
            {
                Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(install, file)));
                File.Copy(Path.Combine(stubs, file), Path.Combine(install, file));
            }
            Directory.CreateDirectory(Path.Combine(install, "langSwitcher"));
            // The dotnet host needs the runtimeconfig.json beside the dll to choose a runtime when
            // it is started as "dotnet langSwitcher.dll".
            foreach (string file in new[] { "langSwitcher.dll", "langSwitcher.runtimeconfig.json" })
            {
                File.Copy(Path.Combine(AppContext.BaseDirectory, file), Path.Combine(install, "langSwitcher", file));
            }
            return install;
        }

        private static void Run(string install, string argument)
        {
            var start = new ProcessStartInfo("dotnet", new[] { Path.Combine(install, "langSwitcher", "langSwitcher.dll"), argument })
            {
                // The working directory is the temp folder, not the install, so the current
                // directory gives no hint of where the install lies.
                WorkingDirectory = Path.GetTempPath(),
            };
            using Process process = Process.Start(start);
            process.WaitForExit();
            // Every scenario, including an unknown language or a missing file, must still end with
            // exit code 0.
            Assert.Equal(0, process.ExitCode);
        }

        private static string[] Defaults(string install, string file)
        {
            // The string cast yields null when an entry has no default element, so such entries
            // are skipped. A missing iso_name or langincluded would throw instead.
            return XDocument.Load(Path.Combine(install, file)).Root.Elements()
                .Where(e => (string)e.Element("default") == "True")
                .Select(e => e.Element("iso_name").Value + "/" + e.Element("langincluded").Value)
                .ToArray();
        }

        [Fact]
        public void SwitchesBothProductsToTheChosenLanguage()
        {
            string install = LayOutInstall();
            Run(install, "german");
            // The products spell the same language differently: "de-DE" for PartyPrint and "de"
            // for Hot Folder.
            Assert.Equal(new[] { "de-DE/True" }, Defaults(install, PartyPrint));
            Assert.Equal(new[] { "de/True" }, Defaults(install, HotFolder));
        }

        [Fact]
        public void SwitchesAnEntryWhoseIsoNameComesBeforeItsDefault()
        {
            string install = LayOutInstall();
            foreach (string file in new[] { PartyPrint, HotFolder })
            {
                string path = Path.Combine(install, file);
                // Puts iso_name ahead of default in the Russian entry, so the switch can't rely on
                // element order.
                File.WriteAllText(path, File.ReadAllText(path).Replace("<default>False</default><iso_name>ru</iso_name>", "<iso_name>ru</iso_name><default>False</default>"));
            }
            Run(install, "russian");
            Assert.Equal(new[] { "ru/True" }, Defaults(install, PartyPrint));
            Assert.Equal(new[] { "ru/True" }, Defaults(install, HotFolder));
        }

        [Fact]
        public void LogsEachRunInTheInstallFolder()
        {
            string install = LayOutInstall();
            // An unknown argument still logs the run and leaves English as the default in both
            // files.
            Run(install, "klingon");
            string log = File.ReadAllText(Path.Combine(install, "install.log"));
            Assert.Contains("-----------------------------------------", log);
            Assert.Contains("Running langSwitcher. Argument is klingon", log);
            Assert.Contains("The install path is " + install, log);
            Assert.Equal(new[] { "en-US/True" }, Defaults(install, PartyPrint));
            Assert.Equal(new[] { "en-US/True" }, Defaults(install, HotFolder));
        }

        [Fact]
        public void LogsAMissingFileAndGoesOnWithTheOtherProduct()
        {
            string install = LayOutInstall();
            // With Hot Folder's file gone, the switcher must log that and still update PartyPrint.
            File.Delete(Path.Combine(install, HotFolder));
            Run(install, "italian");
            Assert.Contains("The Hot Folder supported_langs.xml file could not be found.", File.ReadAllText(Path.Combine(install, "install.log")));
            Assert.Equal(new[] { "it-it/True" }, Defaults(install, PartyPrint));
        }
    }
}
