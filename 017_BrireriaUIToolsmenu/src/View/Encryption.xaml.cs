/*
 * Dialog code-behind that checks a password and eight-character key fields before its confirm
 * button can be used. Each text or level change calls validateSetBtn, which enables the button
 * only when validate passes. validate decides which fields to check from the previous level
 * (LevelBack) and the new level (Level). Each field check also paints its box red or plain and
 * shows or hides that field's error label.
 */
using System;
using Brireria.Base.Log;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using Brireria.UI.Toolsmenu.ViewModel;
using Brireria.Base.Utils.Helper;
using Brireria.UI.Common.Component.Textboxs;
using System.Windows.Media;

namespace Brireria.UI.Toolsmenu.View
{
    /// <summary>
    /// Interaction logic for Encryption.xaml
    /// </summary>
    public partial class Encryption : Window
    {
        /// <summary>
        /// Null when the DataContext is not a SysLogSettingViewModel, since it is read with as.
        /// </summary>
        SysLogSettingViewModel currentViewModel;
        public Encryption()
        {
            InitializeComponent();
            currentViewModel = this.DataContext as SysLogSettingViewModel;
            // OK stays disabled until a text or level change passes validation.
            ConfirmButton.IsEnabled = false;
        }
        #region common
                    private void CloseWindow(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
        /// <summary>
        /// DragMove throws unless the left button is down, hence the check.
        /// </summary>
        private void Border_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                this.DragMove();
            }
        }
        #endregion

        private void PasswordImageBoxPWDold_TextChanged(object sender, TextChangedEventArgs e)
        {
            validateSetBtn();
        }

        private void PasswordImageBoxPWD_TextChanged(object sender, TextChangedEventArgs e)
        {
            validateSetBtn();
        }

        /// <summary>
        /// Ignored until the window has loaded, so a selection set while the window is being built
        /// doesn't run validation.
        /// </summary>
        private void Level_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (IsLoaded)
            {
                validateSetBtn();
            }
        }
        private void PasswordImageBoxPWD2_TextChanged(object sender, TextChangedEventArgs e)
        {
            validateSetBtn();
        }

        /// <summary>
        /// The null checks cover calls made while the window is still being built.
        /// </summary>
        private void validateSetBtn() {
            if(validate()){
                if(ConfirmButton != null){
                    ConfirmButton.IsEnabled = true;
                }
            }else{
                if (ConfirmButton != null)
                {
                    ConfirmButton.IsEnabled = false;
                }
            }
        }
        /// <summary>
        /// A level of "0" needs only the password; a non-zero new level also needs the new key, and
        /// a non-zero old level the old key. For example, LevelBack "0" with Level "2" checks the
        /// password and the new key. A missing level control fails validation, and a null selection
        /// counts as non-zero.
        /// </summary>
        private bool validate()
        {
            bool result = true;
            if(LevelBack != null && Level != null){
                if(LevelBack.SelectedValue as string == "0" && Level.SelectedValue as string == "0"){
                    result = validatePWD();
                }else if(LevelBack.SelectedValue as string == "0" && Level.SelectedValue as string != "0"){
                    // Each check runs into its own variable before the results are combined, so
                    // every failing field shows its error state at once instead of stopping at the
                    // first failure.
                    bool res1 = validatePWD();
                    bool res2 = validateKey();
                    result = res1 && res2;
                }else if(LevelBack.SelectedValue as string != "0" && Level.SelectedValue as string == "0"){
                    bool res1 = validatePWD();
                    bool res2 = validateOldKey();
                    result = res1 && res2;
                }else {
                    bool res1 = validatePWD();
                    bool res2 = validateKey();
                    bool res3 = validateOldKey();
                    result = res1 && res2 && res3;
                }
            }else{
                result = false;
            }
            NLogHelper.LogDebug("Encryption validate: " + result, "validate");
            return result;
        }
        /// <summary>
        /// Needs a non-empty password made only of ASCII letters, digits and ~!@#$%^&amp;*-_+=. For
        /// example, "Ab_12#" passes and "Ab 12" fails on the space. The regex is given a one-second
        /// timeout.
        /// </summary>
        private bool validatePWD()
        {
            if (PasswordImageBoxPWD2 == null)
            {
                PasswordImageBoxPWD2Error.Visibility = Visibility.Visible;
                return false;
            }
            else if (!string.IsNullOrEmpty(PasswordImageBoxPWD2.Password) && PasswordImageBoxPWD2.Password.Length > 0)
            {
                PasswordImageBoxPWD2.BorderThickness = new Thickness(0);
                PasswordImageBoxPWD2.BorderBrush = ResourceDictionaryManager.GetResourceObj<SolidColorBrush>("DefaultForeground");
                PasswordImageBoxPWD2Error.Visibility = Visibility.Collapsed;
            }
            else
            {
                PasswordImageBoxPWD2.BorderThickness = new Thickness(1);
                PasswordImageBoxPWD2.BorderBrush = Brushes.Red;
                PasswordImageBoxPWD2Error.Visibility = Visibility.Visible;
                return false;
            }
            Regex regex1 = new Regex(@"^[a-zA-Z0-9~!@#$%^&*\-_+=]+$", RegexOptions.None, TimeSpan.FromSeconds(1));
            if (RegexExtension.IsTryMatch(regex1, PasswordImageBoxPWD2.Password) == false)
            {
                PasswordImageBoxPWD2.BorderThickness = new Thickness(1);
                PasswordImageBoxPWD2.BorderBrush = Brushes.Red;
                PasswordImageBoxPWD2Error.Visibility = Visibility.Visible;
                return false;
            }
            return true;
        }
        /// <summary>
        /// Accepts exactly eight characters of any kind; for example, seven or nine fail and paint
        /// the box red.
        /// </summary>
        private bool validateKey()
        {
            if (PasswordImageBoxPWD == null)
            {
                PasswordImageBoxPWDError.Visibility = Visibility.Visible;
                return false;
            }
            else if (!string.IsNullOrEmpty(PasswordImageBoxPWD.Password) && PasswordImageBoxPWD.Password.Length == 8)
            {
                PasswordImageBoxPWD.BorderThickness = new Thickness(0);
                PasswordImageBoxPWD.BorderBrush = ResourceDictionaryManager.GetResourceObj<SolidColorBrush>("DefaultForeground");
                PasswordImageBoxPWDError.Visibility = Visibility.Collapsed;
                return true;
            }
            else
            {
                PasswordImageBoxPWD.BorderThickness = new Thickness(1);
                PasswordImageBoxPWD.BorderBrush = Brushes.Red;
                PasswordImageBoxPWDError.Visibility = Visibility.Visible;
                return false;
            }
        }
        /// <summary>
        /// Applies the same eight-character rule as validateKey to the old key field, which
        /// validate checks only when LevelBack is not "0".
        /// </summary>
        private bool validateOldKey()
        {
            if (PasswordImageBoxPWDold == null)
            {
                PasswordImageBoxPWDoldError.Visibility = Visibility.Visible;
                return false;
            }
            else if (!string.IsNullOrEmpty(PasswordImageBoxPWDold.Password) && PasswordImageBoxPWDold.Password.Length == 8)
            {
                PasswordImageBoxPWDold.BorderThickness = new Thickness(0);
                PasswordImageBoxPWDold.BorderBrush = ResourceDictionaryManager.GetResourceObj<SolidColorBrush>("DefaultForeground");
                PasswordImageBoxPWDoldError.Visibility = Visibility.Collapsed;
                return true;
            }
            else
            {
                PasswordImageBoxPWDold.BorderThickness = new Thickness(1);
                PasswordImageBoxPWDold.BorderBrush = Brushes.Red;
                PasswordImageBoxPWDoldError.Visibility = Visibility.Visible;
                return false;
            }
        }
    }
}
