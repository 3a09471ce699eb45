using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace Chronometer
{
    public class OptionsPopupPage : PopupPage
    {
        private struct GridButton
        {
            public string text;
            public bool columnSpan;
        }

        private string _title;
        private string _highlightedMainButton;
        private string _highlightedSecondaryButton;
        private List<GridButton> _buttons;
        private TaskCompletionSource<string> _taskCompletionSource;

        [GeneratedCode("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
        private StackLayout lblAppName;
        [GeneratedCode("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
        private DigitalLabel lblTitle;
        [GeneratedCode("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
        private EnhancedButton btnHighlightedMain;
        [GeneratedCode("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
        private EnhancedButton btnHighlightedSecondary;
        [GeneratedCode("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
        private Grid grdButtons;

        public OptionsPopupPage(string title = null, string highlightedMainButton = null, string highlightedSecondaryButton = null, params string[] buttons)
        {
            _title = title != null ? title : String.Empty;
            _highlightedMainButton = highlightedMainButton != null ? highlightedMainButton : String.Empty;
            _highlightedSecondaryButton = highlightedSecondaryButton != null ? highlightedSecondaryButton : String.Empty;
            _buttons = new List<GridButton>();

            InitializeComponent();
            
            if (String.IsNullOrEmpty(this._title))
            {
                lblTitle.IsVisible = false;
                lblAppName.IsVisible = true;
            }
            else
            {
                this.lblTitle.Text = title;
                lblAppName.IsVisible = false;
            }

            if (String.IsNullOrEmpty(_highlightedMainButton))
            {
                this.btnHighlightedMain.IsVisible = false;
            }
            else
            {
                this.btnHighlightedMain.Text = _highlightedMainButton;              
            }

            if (String.IsNullOrEmpty(_highlightedSecondaryButton))
            {
                this.btnHighlightedSecondary.IsVisible = false;
            }
            else
            {
                this.btnHighlightedSecondary.Text = _highlightedSecondaryButton;
            }
    
            this.CreateButtons(buttons, false);
        }

        void CreateButtons(string[] buttons, bool columnSpan = false)
        {
            grdButtons.Children.Clear();
            grdButtons.ColumnDefinitions.Clear();

            int col = 1;
            grdButtons.ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Star});

            _buttons.AddRange(buttons.Select(b => new GridButton { text = b, columnSpan = columnSpan }));

            if (_buttons.Count > 3)
            {
                grdButtons.ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Star});
                col = 2;
            }

            int column = 0;
            int row = 0;
            
            foreach (var button in _buttons)
            {
                EnhancedButton btn = new EnhancedButton()
                {
                    FontFamily = Device.OnPlatform(iOS: "Digital-7Mono", Android: "digital7_mono", WinPhone: null),
                    FontSize = 28,
                    Text = button.text,
                    BackgroundColor = Color.WhiteSmoke,
                    Padding = new Thickness(15)
                };

                btn.Clicked += Option_Clicked;

                // A spanning button starts its own row.
                if (button.columnSpan && column != 0)
                {
                    column = 0;
                    row++;
                }

                grdButtons.Children.Add(btn, column, row);

                if (button.columnSpan)
                {
                    Grid.SetColumnSpan(btn, 2);
                    row++;
                    column = 0;
                }
                else
                {
                    column++;
                    if (column == col)
                    {
                        column = 0;
                        row++;
                    }
                }
            }
        }

        private void Option_Clicked(object sender, EventArgs e)
        {
            if (_taskCompletionSource != null)
            {
                var btn = (Button)sender;

                var option = btn.Text == "Dismiss" ? "Cancel" : btn.Text;

                _taskCompletionSource.SetResult(option);
                _taskCompletionSource = null;
            }
        }

        Task<string> GetOption()
        {
            _taskCompletionSource = new TaskCompletionSource<string>();
            return _taskCompletionSource.Task;
        }

        public async Task<string> DisplayPopup()
        {
            await Navigation.PushPopupAsync(this);
            string option = await GetOption();
            await Navigation.PopPopupAsync();
            return option;
        }

        public void AddButtons(bool columnSpan = false, params string[] buttons)
        {
            CreateButtons(buttons, columnSpan);
        }

        [GeneratedCode("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
        private void InitializeComponent()
        {
            Xamarin.Forms.Xaml.Extensions.LoadFromXaml<OptionsPopupPage>(this, typeof(OptionsPopupPage));
            this.lblAppName = this.FindByName<StackLayout>("lblAppName");
            this.lblTitle = this.FindByName<DigitalLabel>("lblTitle");
            this.btnHighlightedMain = this.FindByName<EnhancedButton>("btnHighlightedMain");
            this.btnHighlightedSecondary = this.FindByName<EnhancedButton>("btnHighlightedSecondary");
            this.grdButtons = this.FindByName<Grid>("grdButtons");
        }
    }

    public class EnhancedButton : Button
    {
        public static BindableProperty PaddingProperty =
            BindableProperty.Create("Padding", typeof(Thickness), typeof(EnhancedButton), default(Thickness));

        public Thickness Padding
        {
            get { return (Thickness)GetValue(PaddingProperty); }
            set { SetValue(PaddingProperty, value); }
        }
    }
}
