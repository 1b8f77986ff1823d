/*
 * Shows a dialog for creating, viewing, editing or deleting an email template. The body is held in
 * a PageViewModel bound as the DataContext, and the name and subject sit in text boxes. The
 * constructor picks the mode from isEdit and the template's Id, and prefills the fields through
 * fillText. Save checks name, subject and body, then sends an update when the Id is above zero and
 * a create otherwise; Delete sends the Id alone. On success the window sets Temp, DialogResult
 * and, after a delete, IsDelete for the caller to read, then closes.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using DorraRo.Controls;
using DorraRo.Controls.AvalonEditControls;
using DorraRo.WelnelorCore.Web.Implementations.WelnelorAPI;

namespace DorraRo
{
    /// <summary>
    /// Interaction logic for FormAddTemplate.xaml
    /// </summary>
    public partial class FormAddTemplate : Window
    {
        /// <summary>
        /// Set from the constructor argument; together with Temp.Id it decides whether Save sends
        /// an update or a create.
        /// </summary>
        public bool IsEdit { get; set; }
        public Template Temp { get; set; }
        /// <summary>
        /// Becomes true only after a delete request completes, so the caller can tell a delete from
        /// a save even though both close with DialogResult true.
        /// </summary>
        public bool IsDelete { get; set; } = false;
        /// <summary>
        /// Created in the constructor and used as the DataContext, so the editor's text binding
        /// reads and writes its Text.
        /// </summary>
        PageViewModel viewModel = null;

        public FormAddTemplate(Template template, bool isEdit = true)
        {
            InitializeComponent();
            viewModel = new PageViewModel();
            this.DataContext = viewModel;
            IsEdit = isEdit;
            this.Temp = template;

            // Mode choice: isEdit with a positive Id edits a stored template and shows Delete.
            // isEdit with an Id of zero only relabels the window for viewing. isEdit false with an
            // Id of zero prefills a new template from the given one. Because IsEdit is tested
            // first, template.Id is read in the first two checks only when isEdit is true.
            if (IsEdit && template.Id > 0)
            {
                this.Title = "Edit Email Template";
                fillText();
                ButtonSave.Content = "Update";
                ButtonDelete.Visibility = Visibility.Visible;
            }
            else if (IsEdit && template.Id == 0)
            {
                this.Title = "View Welnelor Email Template";
                fillText();
                ButtonCancel.Content = "Cancel";
            }
            else if (template != null && template.Id == 0)
            {
                fillText();
                this.Title = "Add Email Template";
            }
            else
            {
                // Reached when isEdit is false and template is null or has a nonzero Id; the
                // fields stay empty.
                this.Title = "Add Email Template";
            }
        }

        private void fillText()
        {
            // Line breaks become <br/> tags for the editor, so "Hi\r\nThanks" on Windows becomes
            // "Hi<br/>Thanks". Temp and its Body must be non-null here.
            viewModel.Text = Temp.Body.Replace(Environment.NewLine, "<br/>");
            TextBoxSubject.Text = Temp.Subject;
            TextBoxTemplateName.Text = Temp.Name;

        }

        private async void ButtonDelete_Click(object sender, RoutedEventArgs e)
        {
            if (System.Windows.Forms.DialogResult.Yes == System.Windows.Forms.MessageBox.Show("Are you sure to delete this Template ?", "Confirmation", System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Question))
            {
                try
                {
                    // Only the Id is sent. Any exception from the request lands in the catch, the
                    // error box is shown and the window stays open.
                    await IWelnelorAPIFactory.GetAPI().DeleteTemplate(new Template { Id = this.Temp.Id });
                    IsDelete = true;
                    DialogResult = true;
                    Close();
                }
                catch (Exception)
                {
                    System.Windows.Forms.MessageBox.Show("Failed to delete Template", "Welnelor", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                }
            }
        }

        private void ButtonCancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            Close();
        }

        /// <summary>
        /// Save, Cancel and Delete are turned off while a request is running, and every early
        /// return and a failed request turn them back on.
        /// </summary>
        private void ChangeButtonsState(bool flag)
        {
            ButtonSave.IsEnabled = flag;
            ButtonCancel.IsEnabled = flag;
            ButtonDelete.IsEnabled = flag;
        }

        private async void ButtonSave_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Buttons are disabled first so a second click cannot start another request while
                // this one is awaited; each validation exit below turns them back on.
                ChangeButtonsState(false);
                var bodyContent = viewModel.Text;

                if (string.IsNullOrEmpty(TextBoxTemplateName.Text))
                {
                    this.TextBoxTemplateName.BorderThickness = new Thickness(2.0);
                    this.TextBoxTemplateName.BorderBrush = Brushes.Red;
                    this.TextBoxTemplateName.Focus();
                    ChangeButtonsState(true);
                    return;
                }
                else if (TextBoxTemplateName.Text.Count() > 50)
                {
                    // The length limit is checked on the untrimmed text: 50 characters pass, 51
                    // are rejected, and surrounding spaces count toward the limit.
                    ChangeButtonsState(true);
                    MessageBox.Show("The name should not be longer than 50 characters");
                    return;
                }

                if (string.IsNullOrEmpty(TextBoxSubject.Text))
                {
                    this.TextBoxSubject.BorderThickness = new Thickness(2.0);
                    this.TextBoxSubject.BorderBrush = Brushes.Red;
                    this.TextBoxSubject.Focus();
                    ChangeButtonsState(true);
                    return;
                }

                // An empty body returns without any message or highlight.
                if (string.IsNullOrEmpty(bodyContent))
                {
                    ChangeButtonsState(true);
                    return;
                }

                if (IsEdit && this.Temp != null && this.Temp.Id > 0)
                {
                    // The API call is awaited for a response object whose Result() is awaited in
                    // turn; a null result means the update was not accepted. Attachments are
                    // copied from the loaded template so the update keeps them.
                    var result = await (await IWelnelorAPIFactory.GetAPI().UpdateTemplate(new Template
                    {
                        Id = this.Temp.Id,
                        Name = TextBoxTemplateName.Text.Trim(),
                        Subject = TextBoxSubject.Text.Trim(),
                        Body = bodyContent,
                        Attachments = this.Temp.Attachments
                    })).Result();

                    if (result != null)
                    {
                        System.Windows.Forms.MessageBox.Show("The Template is updated successfully", "Welnelor", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
                        // Temp is brought in line with what was saved so the caller sees the new
                        // values, though it takes the untrimmed box text while the request used
                        // trimmed values.
                        this.Temp.Subject = TextBoxSubject.Text;
                        this.Temp.Name = TextBoxTemplateName.Text;
                        this.Temp.Body = bodyContent;
                        this.DialogResult = true;
                        Close();
                    }
                    else
                    {
                        this.DialogResult = false;
                        WelnelorUtils.LogWriter("Failed to update Template", MessageSource.Template, MessageType.Error);
                        System.Windows.Forms.MessageBox.Show("Failed to update Template", "Welnelor", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                    }
                }
                else
                {
                    var result = await (await IWelnelorAPIFactory.GetAPI().CreateTemplate(new Template
                    {
                        Name = TextBoxTemplateName.Text.Trim(),
                        Subject = TextBoxSubject.Text.Trim(),
                        Body = bodyContent
                    })).Result();

                    if (result != null)
                    {
                        // Temp is replaced by a new object holding the entered values with no Id
                        // set, so the caller gets the new content but not a stored Id.
                        Temp = new Template
                        {
                            Body = bodyContent,
                            Subject = TextBoxSubject.Text,
                            Name = TextBoxTemplateName.Text
                        };
                        System.Windows.Forms.MessageBox.Show("The Template is created successfully", "Welnelor", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
                        WelnelorUtils.LogWriter("Create template", MessageSource.Template, MessageType.Information);
                        DialogResult = true;
                        Close();
                    }
                    else
                    {
                        DialogResult = false;
                        WelnelorUtils.LogWriter("Failed to create Template", MessageSource.Template, MessageType.Error);
                        System.Windows.Forms.MessageBox.Show("Failed to create Template", "Welnelor", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                    }
                }
            }
            catch (Exception ex)
            {
                // Only exceptions land here; the error is logged with the exception and the
                // buttons come back so the user can try again.
                WelnelorUtils.LogWriter("An error occurred during saving template", MessageSource.Template, ex, true);
                ChangeButtonsState(true);
            }
        }

        private void TextBoxSubject_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Once the subject is non-empty again, the red marking from a failed Save is reset to
            // the normal border; clearing the box does not mark it red again until the next Save.
            if (!string.IsNullOrEmpty(TextBoxSubject.Text))
            {
                this.TextBoxSubject.BorderThickness = new Thickness(1.0);
                this.TextBoxSubject.BorderBrush = Brushes.SkyBlue;
            }
        }

        private void TextBoxTemplateName_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Same reset for the name box after a failed Save.
            if (!string.IsNullOrEmpty(TextBoxTemplateName.Text))
            {
                this.TextBoxTemplateName.BorderThickness = new Thickness(1.0);
                this.TextBoxTemplateName.BorderBrush = Brushes.SkyBlue;
            }
        }

        private void rtbEmailTempalate_Loaded(object sender, RoutedEventArgs e)
        {
        }
    }



    /// <summary>
    /// Holds the template body for the editor binding.
    /// </summary>
    public class PageViewModel : ObservableBase
    {
        /// <summary>
        /// Starts empty rather than null, so Save's empty-body check sees an empty string before
        /// anything is typed or loaded.
        /// </summary>
        private string text = string.Empty;

        public string Text
        {
            get { return text; }
            set
            {
                // Notification is raised on every set, even when the value is unchanged, so the
                // bound editor refreshes each time fillText assigns.
                text = value;
                this.RaisePropertyChanged(p => p.Text);
            }
        }
    }
}
