/*
 * Shows a label beside a status light; the IndicatorType setter records the state and swaps the
 * light to the GreenCircle or RedCircle image held in the control's own resources.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Environmental_DustTrak_Checkout.Controls {
    /// <summary>
    /// Interaction logic for IndicatorLightWithText.xaml
    /// </summary>
    public partial class IndicatorLightWithText : UserControl {
        public enum INDICATOR_TYPE {
            NONE,
            BAD,
            GOOD
        };
        private INDICATOR_TYPE type;

        public IndicatorLightWithText() {
            InitializeComponent();
        }

        public string IndicatorText {
            // The text lives in the named child element, so no separate field backs this property.
            get { return IndicatorTextControl.Text; }
            set { IndicatorTextControl.Text = value; }
        }
        public INDICATOR_TYPE IndicatorType {
            get { return type; }
            set {
                type = value;
                // NONE has no case here, so it keeps whatever image was last shown instead of
                // clearing it.
                switch (type) {
                    case INDICATOR_TYPE.GOOD:
                        this.IndicatorLightControl.Source = (ImageSource)this.Resources["GreenCircle"];
                        break;

                    case INDICATOR_TYPE.BAD:
                        this.IndicatorLightControl.Source = (ImageSource)this.Resources["RedCircle"];
                        break;
                }
            }
        }
    }
}
