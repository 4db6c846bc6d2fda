/*
 * Copies the library files of a named deployment from its Binaries folder under the local
 * application data folder into the folder this assembly runs from. Kopiuj builds the source path
 * and compares it with AssemblyDirectory, then writes an exclude list to a temporary file and runs
 * xcopy with that list. After xcopy it overwrites one security library with its x86 build. Every
 * failure is reported in a Telerik dialog and nothing is thrown to the caller.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.IO;
using System.Reflection;
using Telerik.Windows.Controls;

namespace DlaNexo_WPF
{
    /// <summary>
    /// Kopiowanie bibliotek do ścieżki głównego programu
    /// </summary>
    public class KopiowanieBinariow
    {
        public static void Kopiuj(string sPodmiot)
        {
            try
            {
                // A null or empty subject does nothing and shows no message.
                if (!string.IsNullOrEmpty(sPodmiot))
                {

                    string sPath = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), @"InsERT\Deployments\Nexo\", sPodmiot, "Binaries");

                    string sAktualnaSciezka = AssemblyDirectory();

                    // This is an ordinal, case-sensitive string comparison, so the same folder
                    // written in a different letter case counts as different. Neither path ends
                    // with a separator, so that does not cause a mismatch.
                    if (sPath != sAktualnaSciezka)
                    {

                        DirectoryInfo dinfo = new DirectoryInfo(sPath);
                        // GetFiles lists only top-level files, so the exclude list is built from
                        // those names while xcopy /e also copies subfolders. A missing source
                        // folder throws here and ends in the outer catch.
                        List<FileInfo> lista = dinfo.GetFiles().ToList();

                        //wyszukanie insertowych bibliotek
                        List<FileInfo> listaDoSkopiowania = lista.Where(x => x.Name.ToLower().Contains("insert") && !x.Name.Contains("DlaInsERT")).ToList();

                        // lista plików wykluczonych z kopiowania
                        List<String> listaPlikowNazwy =
                            lista.Where(z => (z.Name.Contains(".exe") || z.Name.ToLower().Contains("telerik") || z.Name.ToLower().Contains("xceed") || z.Name.ToLower().Contains("newton") || z.Name.ToLower().Contains("dlainsert") || z.Name.ToLower().Contains("nexohelper")) || z.Name.ToLower().Contains("d3dcompiler_47")).ToList()
                            .Where(z => !listaDoSkopiowania.Contains(z)).Select(z => z.Name).ToList();

                        // utworzenie listy exclude
                        string destFile = Path.GetTempPath() + Guid.NewGuid().ToString() + ".txt";
                        // The GUID name makes a clash unlikely; the file is still deleted first if
                        // present, and the finally block below removes it after the copy.
                        if (File.Exists(destFile))
                            File.Delete(destFile);
                        // xcopy treats each line as a text fragment and skips any path that
                        // contains it. Files picked by the first filter are taken out of this
                        // list, so they are still copied even if they also match an excluded
                        // pattern, such as a name that also contains telerik.
                        File.WriteAllText(destFile, string.Join("\n", listaPlikowNazwy.ToArray()));

                        // Failures from starting xcopy, from a nonzero exit code or from the x86
                        // copy all land in the catch below. The temporary list is deleted in every
                        // case.
                        try
                        {
                            // xcopy nie przyjmuje ścieżki ze spacjami w /exclude: plik listy podany względem katalogu roboczego
                            ProcessStartInfo info = new ProcessStartInfo(@"xcopy.exe", "\"" + sPath + "\" \"" + sAktualnaSciezka + "\" "
                                + @"/e /y /exclude:" + Path.GetFileName(destFile))
                            {
                                UseShellExecute = false,
                                WorkingDirectory = Path.GetTempPath()
                            };

                            // WaitForExit blocks the calling thread until xcopy ends, and the exit
                            // code can only be read after that.
                            using (Process process = Process.Start(info))
                            {
                                // wait that process exits
                                process.WaitForExit();
                                // A nonzero exit code becomes an exception, so the dialog shows
                                // the code and the x86 overwrite below is skipped. That overwrite
                                // must run after xcopy, because xcopy places the top-level copy it
                                // replaces.
                                if (process.ExitCode != 0)
                                    throw new Exception(string.Format("xcopy zakończył pracę z kodem {0}", process.ExitCode));
                            }

                            //skopiowanie biblioteki InsERT.Moria.Security.Core w wersji x86
                            System.IO.File.Copy(sPath + @"\x86\InsERT.Moria.Security.Core.dll", sAktualnaSciezka + @"\InsERT.Moria.Security.Core.dll", true);
                        }
                        catch (Exception ex)
                        {
                            // The dialog shows only the exception message, and no exception leaves
                            // the method.
                            RadWindow.Alert(new DialogParameters
                            {
                                Content = string.Format("Nie można dostosować, ponieważ: \n\n{0}", ex.Message),
                                Header = "Błąd"
                            });
                        }
                        finally
                        {
                            // Runs whether or not xcopy and the copy succeeded, so the temporary
                            // exclude list never stays behind.
                            File.Delete(destFile);
                        }
                    }
                    else
                    {
                        // The source and the running folder are the same, so nothing is copied and
                        // the user is sent back to the main program.
                        RadWindow.Alert(new DialogParameters
                        {
                            Content = "Nie można kopiować bibliotek do tej samej lokalizacji.\nZamknij to okno i użyj opcji Połącz w programie głównym.",
                            Header = "Informacja"
                        });
                    }
                }
            }
            catch (Exception ex)
            {
                // This catches failures before xcopy starts, such as building the path, listing
                // the folder or writing the exclude list.
                RadWindow.Alert(new DialogParameters
                {
                    Content = string.Format("Nie można skopiować bibliotek, ponieważ: \n\n{0}", ex.Message),
                    Header = "Błąd"
                });
            }
        }

        /// <summary>
        /// Pobiera aktualną lokalizację 
        /// </summary>
        /// <returns></returns>
        public static string AssemblyDirectory()
        {
            // If building the path throws, result stays empty, so callers get an empty string
            // instead of an exception.
            string result = "";
            try
            {
                // CodeBase is a file URI with escaped characters. UriBuilder.Path pulls out the
                // path and UnescapeDataString turns %20 back into spaces, so a folder named 'My
                // App' comes back with its space.
                string codeBase = Assembly.GetExecutingAssembly().CodeBase;
                UriBuilder uri = new UriBuilder(codeBase);
                string path = Uri.UnescapeDataString(uri.Path);
                result = Path.GetDirectoryName(path);
                return result;
            }
            catch
            { return result; }

        }

    }
}
