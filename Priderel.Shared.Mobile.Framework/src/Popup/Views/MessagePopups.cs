using System.Threading.Tasks;
using Microsoft.Maui.Controls;
using Priderel.Shared.Mobile.Framework.Resources.Strings;

namespace Priderel.Shared.Mobile.Framework.Popup.Views
{
    /// <summary>
    /// A message with one button; the answer is true once the user has read it.
    /// </summary>
    public class InformationPopup : DialogPopup<bool>
    {
        public string ConfirmButtonText { get; set; }
        public string MessageText { get; set; }

        public Task<bool> GetResponseAsync() => Response;

        protected override bool ConfirmResult() => true;

        protected override View CreateContent() => Stack(Caption(MessageText), Button(ConfirmButtonText, ConfirmCommand));
    }

    public class ExtendedInformationPopup : InformationPopup
    {
        public string MessageTitle { get; set; }

        protected override View CreateContent() => Stack(Caption(MessageTitle), base.CreateContent());
    }

    /// <summary>
    /// A question with confirm and cancel buttons; the answer is true only for confirm.
    /// </summary>
    public class ConfirmPopup : DialogPopup<bool>
    {
        public string ConfirmButtonText { get; set; }
        public string CancelButtonText { get; set; }
        public string MessageText { get; set; }

        public Task<bool> GetResponseAsync() => Response;

        protected override bool ConfirmResult() => true;

        protected override View CreateContent() =>
            Stack(Caption(MessageText), Button(ConfirmButtonText, ConfirmCommand), Button(CancelButtonText, CancelCommand));
    }

    public class ExtendedConfirmPopup : ConfirmPopup
    {
        public string TitleText { get; set; }

        protected override View CreateContent() => Stack(Caption(TitleText), base.CreateContent());
    }

    /// <summary>
    /// Edits a text, cut to MaxLength. Confirm answers the text; cancel answers null when the
    /// changes must be confirmed, else the text as edited.
    /// </summary>
    public class TextEditorPopup : DialogPopup<string>
    {
        private string _text;

        public string TitleText { get; set; }
        public string SourceText { get; set; }
        public int? MaxLength { get; set; }
        public bool MustConfirmChanges { get; set; }

        public string Text
        {
            get => _text ?? SourceText;
            set
            {
                _text = MaxLength is int max && value?.Length > max ? value.Substring(0, max) : value ?? string.Empty;
                OnPropertyChanged();
            }
        }

        public Task<string> GetTextEditorResultAsync() => Response;

        protected override string ConfirmResult() => Text;

        protected override string CancelResult() => MustConfirmChanges ? null : Text;

        protected override View CreateContent()
        {
            var editor = new Editor { AutoSize = EditorAutoSizeOption.TextChanges, MaxLength = MaxLength ?? int.MaxValue };
            editor.SetBinding(Editor.TextProperty, nameof(Text), BindingMode.TwoWay);
            return Stack(Caption(TitleText), editor, Button(AppResources.Ok, ConfirmCommand), Button(AppResources.Cancel, CancelCommand));
        }
    }
}
