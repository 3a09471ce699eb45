/*
 * Generic page base that gives each page a view model of type T, a black background and iOS
 * safe-area handling. The view model is taken from the service locator, or created and registered
 * there on a miss, and then gets a back-reference to the page. Size allocations set its Landscape
 * flag and App.Current.Resolution, and safe-area inset changes become padding.
 */
using System.ComponentModel;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;

namespace Chronometer
{
    public class BaseContentPage<T> : global::Xamarin.Forms.ContentPage where T : BaseViewModel, new()
    {
        #region FIELDS
        
        /// <summary>
        /// Backing field for ViewModel, filled on first access.
        /// </summary>
        protected T _viewModel;

        /// <summary>
        /// Last allocated size. Both start at 0, so the first non-zero allocation always counts as
        /// a change.
        /// </summary>
        double width;
        double height;

        #endregion

        #region PROPERTIES

        public T ViewModel
        {
            get
            {
                if (_viewModel == null)
                {
                    _viewModel = ServiceLocator.Instance.Resolve<T>();

                    if (_viewModel == null)
                    {
                        _viewModel = new T();
                        ServiceLocator.Instance.Register(typeof(T), _viewModel);
                    }

                    // Page is set on whichever instance is used, so if the locator hands the same
                    // T to several pages, it points at the most recently constructed one.
                    _viewModel.Page = this;
                }

                return _viewModel;
            }
        }

        #endregion

        public BaseContentPage()
        {
            // Reading ViewModel here runs the lazy resolve during construction, so bindings have a
            // context before a derived constructor loads its XAML.
            this.BindingContext = ViewModel;
            this.BackgroundColor = Color.Black;

            global::Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.SetUseSafeArea(On<iOS>(), true);
            PropertyChanged += BaseContentPage_PropertyChanged;            
        }

        ~BaseContentPage()
        {
            _viewModel = null;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);

            // Repeat allocations of the same size are skipped. For example, 812x375 sets Landscape
            // true and Resolution 812. A square size counts as portrait.
            if (width != this.width || height != this.height)
            {
                this.width = width;
                this.height = height;

                // Device rotation.
                if (width > height)
                {
                    ViewModel.Landscape = true;
                }
                else
                {
                    ViewModel.Landscape = false;
                }

                // Page size changed : update the application resolution.
                App.Current.Resolution = width;
            }
        }

        private void BaseContentPage_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "SafeAreaInsets")
            {
                UpdateLayout();
            }
        }

        private void UpdateLayout()
        {
            // Insets become the padding on every change. In iOS landscape, 812 minus a 44 left
            // inset gives a resolution of 768, until a later resize in OnSizeAllocated resets it
            // to the full width.
            Padding = global::Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.SafeAreaInsets(On<iOS>());

            // In iOS landscape the left safe-area inset is taken off the page's width.
            if (ViewModel.Landscape && Device.RuntimePlatform == Device.iOS)
            {
                // Update resolution.
                App.Current.Resolution = this.width - Padding.Left;
            }
        }
    }
}
