/*
 * Sets which language the installed PartyPrint and Hot Folder components use by rewriting their
 * supported_langs.xml files. Main finds the install root from the executable's location and stores
 * it in the shared installPath field. It appends a run record to install.log there, then calls
 * MPPSwitch and HFPSwitch for every recognized language word among its arguments. Each switch
 * method maps the word to an ISO code, marks the matching entry as default and included, clears
 * the default flag on every other entry and saves the file in place, or logs a message when the
 * file is absent.
 */
using System;
using System.Linq;
using System.Xml;
using System.IO;

namespace langSwitcher
{
    class Program
    {
        /// <summary>
        /// Shared by all three methods; Main replaces this initial value with the real install root
        /// before either switch method reads it.
        /// </summary>
        private static string installPath = "c:\\IXVONO";
        static void Main(string[] args)
        {
            // Takes the executable's folder and its file name, read from the CodeBase URI, then
            // steps up one directory: an executable at <root>\bin\langSwitcher.exe gives
            // installPath <root>.
            string fileInstallPath = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
            string installFileName = Path.GetFileName(System.Reflection.Assembly.GetExecutingAssembly().GetName().CodeBase);
            
            installPath = Path.Combine(fileInstallPath, installFileName);
            FileInfo fi = new FileInfo(installPath);
            DirectoryInfo di = fi.Directory.Parent;
            installPath = di.FullName;

            // Opened in append mode, so each run adds to the existing log, with a dashed line
            // separating runs.
            StreamWriter sw = new StreamWriter(Path.Combine(installPath, "install.log"), true);
            sw.WriteLine("-----------------------------------------");

            if (args.Length > 0)
            {
                for (int i = 0; i < args.Length; i++)
                {
                    sw.WriteLine(DateTime.Now.ToString() + " : Running langSwitcher. Argument is " + args[i]);
                }
            }
            // The WriteLine format overload fills {0} with installPath.
            sw.WriteLine(DateTime.Now.ToString() + " : The install path is {0}", installPath);
            sw.Close();
            sw.Dispose();

            // Languages are checked in this fixed order, not argument order, and each match
            // rewrites both files. With several languages given, langincluded is set True for all
            // of them, but the default flag ends on the last one checked: the arguments "english
            // spanish" leave english as the default. Unrecognized words are only logged.
            if (args.Contains("spanish"))
            {
                MPPSwitch("spanish");
                HFPSwitch("spanish");
            }

            if (args.Contains("english"))
            {
                MPPSwitch("english");
                HFPSwitch("english");
            }

            if (args.Contains("turkish"))
            {
                MPPSwitch("turkish");
                HFPSwitch("turkish");
            }
            if (args.Contains("armenian"))
            {
                MPPSwitch("armenian");
                HFPSwitch("armenian");
            }
            if (args.Contains("french-ca"))
            {
                MPPSwitch("french-ca");
                HFPSwitch("french-ca");
            }
            if (args.Contains("portuguese-br"))
            {
                MPPSwitch("portuguese-br");
                HFPSwitch("portuguese-br");
            }
            if (args.Contains("italian"))
            {
                MPPSwitch("italian");
                HFPSwitch("italian");
            }
            if (args.Contains("german"))
            {
                MPPSwitch("german");
                HFPSwitch("german");
            }
            if (args.Contains("russian"))
            {
                MPPSwitch("russian");
                HFPSwitch("russian");
            }
        }
        /// <summary>
        /// Updates the PartyPrint copy of supported_langs.xml and depends on Main having set
        /// installPath.
        /// </summary>
        private static void MPPSwitch(string lang)
        {
            XmlDocument doc = new XmlDocument();
            // With no resolver, Load does not fetch external DTDs or entities that the file refers
            // to.
            doc.XmlResolver = null;
            
            if (File.Exists(Path.Combine(installPath, "PartyPrint", "Res", "supported_langs.xml")))
            {
                XmlNodeList langs;
                XmlNode langNode = null;
                string langISO = "";

                // Each word maps to the exact iso_name text expected in this file. The later
                // comparison is case-sensitive, so "it-it" only matches that exact spelling.
                if (lang.Equals("spanish")) langISO = "es-ES";
                if (lang.Equals("english")) langISO = "en-US";
                if (lang.Equals("turkish")) langISO = "tr-TR";
                if (lang.Equals("armenian")) langISO = "hy-AM";
                if (lang.Equals("french-ca")) langISO = "fr-CA";
                if (lang.Equals("portuguese-br")) langISO = "pt-BR";
                if (lang.Equals("italian")) langISO = "it-it";
                if (lang.Equals("german")) langISO = "de-DE";
                if (lang.Equals("russian")) langISO = "ru";

                doc.Load(Path.Combine(installPath, "PartyPrint", "Res", "supported_langs.xml"));
                // Each child element of the root is one language entry, and its child nodes are
                // scanned for default, iso_name and langincluded.
                langs = doc.SelectNodes("/supported_langs/*");

                foreach (XmlNode language in langs)
                {
                    foreach(XmlNode node in language)
                    {
                        // The langNode check makes the order of children irrelevant. If default
                        // comes before iso_name in the matching entry, it is first cleared and
                        // then set True below. If it comes after, langNode already points at this
                        // entry, so the True value is kept. If no entry matches, every default
                        // ends up False.
                        if (node.LocalName.Equals("default") && language != langNode)
                        {
                            node.InnerXml = "False";
                        };
                        if (node.LocalName.Equals("iso_name"))
                        {
                            if (node.InnerXml.Equals(langISO))
                            {
                                langNode = language;
                                foreach (XmlNode i in langNode)
                                {
                                    if (i.LocalName.Equals("default"))
                                    {
                                        i.InnerXml = "True";
                                    };
                                    if (i.LocalName.Equals("langincluded"))
                                    {
                                        i.InnerXml = "True";
                                    }
                                }
                            }
                        }
                    }
                }

                // Overwrites the file in place; it is saved even when no entry matched.
                doc.Save(Path.Combine(installPath, "PartyPrint", "Res", "supported_langs.xml"));

            }
            else
            {
                // Only a missing file is logged here; exceptions from Load or Save propagate out
                // to Main.
                StreamWriter sw = new StreamWriter(Path.Combine(installPath, "install.log"), true);
                sw.WriteLine(DateTime.Now.ToString() + " : The Party Prints supported_langs.xml file could not be found.");
                sw.Close();
                sw.Dispose();
            }
        }
        /// <summary>
        /// Runs the same procedure as MPPSwitch on the Hot Folder copy, with its own ISO table.
        /// Several languages use bare codes here, such as tr instead of tr-TR, so each table must
        /// match the spelling in its own file.
        /// </summary>
        private static void HFPSwitch(string lang)
        {
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            if (File.Exists(Path.Combine(installPath, "Hot Folder", "Res", "supported_langs.xml")))
            {
                XmlNodeList langs;
                XmlNode langNode = null;
                string langISO = "";

                if (lang.Equals("spanish")) langISO = "es-ES";
                if (lang.Equals("english")) langISO = "en-US";
                if (lang.Equals("turkish")) langISO = "tr";
                if (lang.Equals("armenian")) langISO = "hy";
                if (lang.Equals("french-ca")) langISO = "fr-CA";
                if (lang.Equals("portuguese-br")) langISO = "pt-BR";
                if (lang.Equals("italian")) langISO = "it";
                if (lang.Equals("german")) langISO = "de";
                if (lang.Equals("russian")) langISO = "ru";

                doc.Load(Path.Combine(installPath, "Hot Folder", "Res", "supported_langs.xml"));
                langs = doc.SelectNodes("/supported_langs/*");

                foreach (XmlNode language in langs)
                {
                    foreach (XmlNode node in language)
                    {
                        // Same ordering rule as in MPPSwitch: the matching entry's default ends
                        // True whether it comes before or after iso_name.
                        if (node.LocalName.Equals("default") && language != langNode)
                        {
                            node.InnerXml = "False";
                        };
                        if (node.LocalName.Equals("iso_name"))
                        {
                            if (node.InnerXml.Equals(langISO))
                            {
                                langNode = language;
                                foreach (XmlNode i in langNode)
                                {
                                    if (i.LocalName.Equals("default"))
                                    {
                                        i.InnerXml = "True";
                                    };
                                    if (i.LocalName.Equals("langincluded"))
                                    {
                                        i.InnerXml = "True";
                                    }
                                }
                            }
                        }
                    }
                }
                // Saved even when nothing matched, leaving every default False in that case.
                doc.Save(Path.Combine(installPath, "Hot Folder", "Res", "supported_langs.xml"));
            }
            else
            {
                StreamWriter sw = new StreamWriter(Path.Combine(installPath, "install.log"), true);
                sw.WriteLine(DateTime.Now.ToString() + " : The Hot Folder supported_langs.xml file could not be found.");
                sw.Close();
                sw.Dispose();
            }
        }
    }
}
