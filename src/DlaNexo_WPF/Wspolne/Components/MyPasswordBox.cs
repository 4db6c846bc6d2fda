/*
 * Wraps a PasswordBox, whose Password is not a dependency property, and mirrors its text into a
 * bindable Password property. Typing copies the text into Password, and a value set from a binding
 * is copied back into the inner box.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace DlaNexo_WPF.Wspolne.Components
{
    /// <summary>
    /// Pole hasła, którego tekst można wiązać (Password) w obie strony
    /// </summary>
    public class MyPasswordBox : UserControl
    {
        /// <summary>
        /// Two-way by default and updated on every change, so each keystroke reaches the bound
        /// source without extra binding settings.
        /// </summary>
        public static readonly DependencyProperty PasswordProperty = DependencyProperty.Register("Password", typeof(string), typeof(MyPasswordBox),
            new FrameworkPropertyMetadata("", FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnPasswordChanged, null, false, UpdateSourceTrigger.PropertyChanged));

        private readonly PasswordBox passwordBox = new PasswordBox();

        public MyPasswordBox()
        {
            Content = passwordBox;
            passwordBox.PasswordChanged += (s, e) => Password = passwordBox.Password;
        }

        public string Password
        {
            get { return (string)GetValue(PasswordProperty); }
            set { SetValue(PasswordProperty, value); }
        }

        private static void OnPasswordChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            PasswordBox box = ((MyPasswordBox)d).passwordBox;
            string sHaslo = (string)e.NewValue ?? "";
            // Without this check, typing would echo back here and set box.Password to the same
            // text, raising PasswordChanged again. A null from the source clears the box.
            if (box.Password != sHaslo)
                box.Password = sHaslo;
        }
    }
}
