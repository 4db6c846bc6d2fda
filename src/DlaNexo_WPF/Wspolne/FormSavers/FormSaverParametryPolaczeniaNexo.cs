/*
 * Restores and records a window's bounds through load and save delegates supplied by the caller,
 * who decides where the text is kept. RegisterForm has to run before the window's handle is
 * created, since restoring happens on SourceInitialized. Bounds are written on Closed in invariant
 * culture.
 */
using System;
using System.Globalization;
using System.Windows;

namespace DlaNexo_WPF.Wspolne.FormSavers
{
    /// <summary>
    /// Zapamiętuje położenie i rozmiar okna jako tekst "Left;Top;Width;Height"
    /// </summary>
    public class FormSaverParametryPolaczeniaNexo
    {
        public static void RegisterForm(Window form, Func<string> load, Action<string> save)
        {
            form.SourceInitialized += (s, e) =>
            {
                string[] czesci = (load() ?? "").Split(';');
                double[] wartosci = new double[4];
                // A null value, a count of parts other than four or any unparsable part leaves the
                // default placement. For example, "100;50;800;600" gives Left 100, Top 50, Width
                // 800 and Height 600.
                if (czesci.Length != 4)
                    return;
                for (int i = 0; i < 4; i++)
                    if (!double.TryParse(czesci[i], NumberStyles.Float, CultureInfo.InvariantCulture, out wartosci[i]))
                        return;

                // Manual placement keeps a startup location such as CenterScreen from moving the
                // window away from the stored Left and Top.
                form.WindowStartupLocation = WindowStartupLocation.Manual;
                form.Left = wartosci[0];
                form.Top = wartosci[1];
                form.Width = wartosci[2];
                form.Height = wartosci[3];
            };
            form.Closed += (s, e) => save(string.Format(CultureInfo.InvariantCulture, "{0};{1};{2};{3}", form.Left, form.Top, form.Width, form.Height));
        }
    }
}
