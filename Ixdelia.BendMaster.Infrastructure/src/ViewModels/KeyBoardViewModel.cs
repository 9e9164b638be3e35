/*
 * Backs a numeric or text on-screen keyboard dialog that edits one Parameter. OnDialogOpened takes
 * the parameter and decides between text and number and whether to mask. RefreshInformation then
 * fills the label, the range and the starting text, converting the stored mm or kN value into the
 * configured inch or ton unit. The key commands edit _pnEditValue, and _innerValue for text, and
 * run the parameter's CheckValue again after every change. Enter validates the input, clamps
 * numbers to the range, converts them back to the stored unit, writes parameter.Value, calls
 * EnterOperation and closes with Yes; Hide closes with No and writes nothing.
 */
using Ixdelia.BendMaster.Infrastructure.Enums;
using Ixdelia.BendMaster.Infrastructure.Extensions;
using Ixdelia.BendMaster.Infrastructure.Interfaces;
using Ixdelia.BendMaster.Infrastructure.Models;
using Ixdelia.BendMaster.UI.Components;
using Ixdelia.BendMaster.UI.Interfaces;
using Prism.Commands;
using Prism.Ioc;
using Prism.Mvvm;
using Prism.Services.Dialogs;
using System;
using System.Linq;
using System.Windows.Input;

namespace Ixdelia.BendMaster.Infrastructure.ViewModels
{
    /// <summary>
    /// On-screen keyboard dialog ("KeyBoard"): edits the Parameter passed as "Parameters" and
    /// writes it back in the stored unit (mm, kN) on Enter.
    /// </summary>
    public class KeyBoardViewModel : BindableBase, IDialogAware
    {
        #region 大小写
        /// <summary>
        /// Shift state for text input; while it is true, KeyChange upper-cases each typed key.
        /// </summary>
        private bool _Capital;
        public bool Capital
        {
            get { return _Capital; }
            set
            {
                SetProperty(ref _Capital, value);
                // Keeps the shift icon glyph in step with the state on every set, including the
                // sets made by CapitalCommand.
                CapitalIcon = value ? "\ue644" : "\ue645";
            }
        }

        private string _CapitalIcon = "\ue645";
        public string CapitalIcon
        {
            get { return _CapitalIcon; }
            set { SetProperty(ref _CapitalIcon, value); }
        }

        /// <summary>
        /// 大小写切换
        /// </summary>
        public DelegateCommand CapitalCommand => new DelegateCommand(() =>
        {
            Capital = !Capital;
        });
        #endregion

        #region 字符类型，是否为动态
        /// <summary>
        /// True when the parameter is a string. Keys are then appended as typed, instead of going
        /// through the numeric rules for '.', '±' and decimal places.
        /// </summary>
        private bool _StrInput;
        /// <summary>
        /// 字符类型
        /// </summary>
        public bool StrInput
        {
            get { return _StrInput; }
            set { SetProperty(ref _StrInput, value); }
        }

        private string _DisplayContent;
        /// <summary>
        /// 输入框 参数描述
        /// </summary>
        public string DisplayContent
        {
            get { return _DisplayContent; }
            set { SetProperty(ref _DisplayContent, value); }
        }

        /// <summary>
        /// False only for a masked string parameter; it decides whether PnEditValue exposes the
        /// typed text or asterisks.
        /// </summary>
        private bool _IsNotPassword;
        /// <summary>
        /// 是否为明文显示
        /// </summary>
        public bool IsNotPassword
        {
            get { return _IsNotPassword; }
            set { SetProperty(ref _IsNotPassword, value); }
        }

        private string _RangeText;
        /// <summary>
        /// 键盘范围显示
        /// </summary>
        public string RangeText
        {
            get { return _RangeText; }
            set { SetProperty(ref _RangeText, value); }
        }

        private string _pnEditValue;
        /// <summary>
        /// 键盘数据源; in password mode one '*' per character, the typed text is kept in _innerValue.
        /// </summary>
        public string PnEditValue
        {
            get
            {
                // Example: in masked mode with "abc" typed, bindings see "***". Code that needs
                // the real text must read the fields, not this property.
                return _pnEditValue == null ? "" : IsNotPassword ? _pnEditValue : new string('*', _pnEditValue.Length);
            }
            set { SetProperty(ref _pnEditValue, value); }
        }

        /// <summary>
        /// Set from parameter.CheckValue after each edit, and false when the current text fails the
        /// check. KeyEnter recomputes it before deciding whether to clamp or refuse.
        /// </summary>
        private bool _checkCorrect;
        /// <summary>
        /// 是否越界
        /// </summary>
        public bool CheckCorrect
        {
            get { return _checkCorrect; }
            set { SetProperty(ref _checkCorrect, value); }
        }
        #endregion

        /// <summary>
        /// The display units are read once in the constructor, so an open instance does not see
        /// later changes to the app configuration.
        /// </summary>
        private LengthUnit _lengthUnit;
        private PressureUnit _pressureUnit;
        private ParameterManager _paramManager;
        private ITranslationManager _translationManager;

        #region Command
        public ICommand KeyDowmCommand { get; }
        public ICommand RefreshCommand { get; }
        public ICommand ClearCommand { get; }
        public ICommand EnterCommand { get; }
        public ICommand EnterNextCommand { get; }
        public ICommand HideCommand { get; }
        #endregion

        public string Title => "";

        public event Action<IDialogResult> RequestClose;

        /// <summary>
        /// Decimal places allowed and shown for numeric parameters, set by GetDisPlayValue. An axis
        /// type outside its switch keeps the previous count, which is 0 at first.
        /// </summary>
        private int _dataPointCount = 0;
        /// <summary>
        /// Until the first key press the field shows the current value; the first key replaces it.
        /// </summary>
        private bool isFirstInput = true;
        /// <summary>
        /// The parameter being edited, taken from the dialog parameters in OnDialogOpened; it must
        /// be set before any command runs.
        /// </summary>
        private Parameter parameter;
        /// <summary>
        /// Real typed text for string parameters, kept beside _pnEditValue so that masking never
        /// loses characters. Numeric input uses only _pnEditValue.
        /// </summary>
        private string _innerValue;

        public KeyBoardViewModel(IContainerProvider _provider)
        {
            _paramManager = _provider.Resolve<ParameterManager>();
            var _appConfig = _provider.Resolve<IFileManager<TheApp>>();
            // Import() is called once per unit, and in both cases its entry at index 0 supplies
            // the current units.
            _lengthUnit = _appConfig.Import()[0].CurrentLengthUnit;
            _pressureUnit = _appConfig.Import()[0].CurrentPressureUnit;
            _translationManager = _provider.Resolve<ITranslationManager>();

            KeyDowmCommand = new DelegateCommand<object>(KeyChange);
            HideCommand = new DelegateCommand(() =>
            {
                RequestClose?.Invoke(new DialogResult(ButtonResult.No));
            });
            RefreshCommand = new DelegateCommand(KeyRefresh);
            ClearCommand = new DelegateCommand(KeyClaer);
            EnterCommand = new DelegateCommand(KeyEnter);
            // EnterNextCommand runs the same KeyEnter as EnterCommand, so both validate, write and
            // close.
            EnterNextCommand = new DelegateCommand(KeyEnter);
        }

        /// <summary>
        /// Speeds and accelerations in mm units convert with the same inch factor as lengths.
        /// </summary>
        private static bool IsLengthUnit(string unit) => unit == "mm" || unit == "mm/s" || unit == "mm/s2";

        private void KeyChange(object key)
        {
            // Example: the field shows "12.50" from the stored value; pressing 3 clears it and
            // leaves "3", not "12.503".
            if (isFirstInput)
            {
                PnEditValue = "";
                _innerValue = "";
                isFirstInput = false;
            }

            if (StrInput)
            {
                // Text keys bypass the PnEditValue setter because its getter may return asterisks.
                // Both buffers get the character, and the change notification is raised by hand.
                string text = Capital ? key.ToString().ToUpper() : key.ToString();
                _pnEditValue += text;
                _innerValue += text;
                RaisePropertyChanged(nameof(PnEditValue));
            }
            else
            {
                switch (key.ToString())
                {
                    case ".":
                        // A second decimal point is ignored; a leading point becomes "0.".
                        if (!PnEditValue.Contains("."))
                            PnEditValue = PnEditValue.Length > 0 ? PnEditValue + "." : "0.";
                        break;
                    case "±":
                        // Toggles a leading minus: "5" becomes "-5", and "-5" becomes "5".
                        PnEditValue = PnEditValue.Contains("-") ? PnEditValue.Remove(0, 1) : PnEditValue.Insert(0, "-");
                        break;
                    // Example with _dataPointCount 2: "1.2" plus 4 gives "1.24", and a further 5
                    // is ignored. With 0 places, no digit can follow a point.
                    default:
                        // Digits after the point stop at _dataPointCount places.
                        if (!PnEditValue.Contains(".") || PnEditValue.Split('.')[1].Length < _dataPointCount)
                            PnEditValue += key.ToString();
                        break;
                }
            }

            // The check runs on the real text, not on the masked display, so CheckCorrect follows
            // every key.
            if (parameter.CheckValue != null)
                CheckCorrect = parameter.CheckValue(StrInput ? _innerValue : _pnEditValue);
        }

        private void KeyRefresh()
        {
            // -10000 marks "no calculated value"; then the stored value is reloaded instead.
            if (parameter.CalculateValue != null && (double)parameter.CalculateValue != -10000d)
            {
                // Shows the calculated value in the display unit, e.g. 100 mm appears as 3.94 in
                // inches and 98.1 kN as 10 in tons.
                if (IsLengthUnit(parameter.DefaultUnit))
                {
                    PnEditValue = _lengthUnit == LengthUnit.mm ? "".GetPointString(parameter.CalculateValue, _dataPointCount)
                        : "".GetPointString(decimal.Parse(parameter.CalculateValue.ToString()) * 0.0394m, _dataPointCount);
                }
                else if (parameter.DefaultUnit == "kN")
                {
                    PnEditValue = _pressureUnit == PressureUnit.kN ? "".GetPointString(parameter.CalculateValue, _dataPointCount)
                        : "".GetPointString(decimal.Parse(parameter.CalculateValue.ToString()) / 9.81m, _dataPointCount);
                }
                else
                    PnEditValue = Math.Round((double)parameter.CalculateValue, _dataPointCount).ToString();
            }
            else
            {
                RefreshInformation();
            }
            // The refreshed value is now on show, so the next key replaces it, as in a freshly
            // opened dialog.
            isFirstInput = true;
        }

        private void KeyClaer()
        {
            // Backspace leaves an empty field as it is; otherwise it removes the last character,
            // from both buffers for text.
            if (!string.IsNullOrEmpty(_pnEditValue))
            {
                PnEditValue = _pnEditValue.Remove(_pnEditValue.Length - 1, 1);
                if (StrInput) _innerValue = _innerValue.Remove(_innerValue.Length - 1, 1);
            }
            // After a deletion the next key appends to the remaining text instead of clearing it.
            isFirstInput = false;

            if (parameter.CheckValue != null)
                CheckCorrect = parameter.CheckValue(StrInput ? _innerValue : _pnEditValue);
        }

        /// <summary>
        /// An out-of-range text is refused and the dialog stays open; an out-of-range number is
        /// set to the nearer bound of RangeText ("[min,max] unit").
        /// </summary>
        private void KeyEnter()
        {
            // A parameter without CheckValue counts as valid.
            string typed = StrInput ? _innerValue : _pnEditValue;
            CheckCorrect = parameter.CheckValue == null || parameter.CheckValue(typed);
            if (!CheckCorrect)
            {
                // Strings cannot be clamped, so invalid text returns at once: the dialog stays
                // open and nothing is written.
                if (parameter.ParameterType == typeof(string)) return;
                try
                {
                    //更新可能已经变化的区间范围
                    string[] range = RangeText.Substring(1, RangeText.IndexOf(']') - 1).Split(',');
                    // Example: RangeText "[0,200] mm" yields the bounds "0" and "200"; a typed 250
                    // becomes "200" and a typed -5 becomes "0".
                    double min = Convert.ToDouble(range[0]);//最小值
                    double max = Convert.ToDouble(range[1]);//最大值
                    if (Convert.ToDouble(_pnEditValue) > max) _pnEditValue = max.ToString();
                    if (Convert.ToDouble(_pnEditValue) < min) _pnEditValue = min.ToString();
                }
                catch (Exception)
                {
                    // A range or typed number that cannot be parsed leaves the dialog open without
                    // writing the value.
                    return;
                }
            }

            if (parameter.ParameterType == typeof(string))
            {
                // Text parameters store the unmasked buffer, never the asterisk display.
                parameter.Value = _innerValue;
            }
            else
            {
                // Back to the stored unit: inch / 0.0394 to mm, ton × 9.81 to kN.
                if (IsLengthUnit(parameter.DefaultUnit))
                {
                    // Example: 3.94 typed in inches gives 3.94 / 0.0394 = 100 mm, which is then
                    // formatted to _dataPointCount places.
                    parameter.Value = _lengthUnit == LengthUnit.mm ? double.Parse("".GetPointString(_pnEditValue, _dataPointCount))
                        : double.Parse("".GetPointString(decimal.Parse(_pnEditValue) / 0.0394m, _dataPointCount));
                }
                else if (parameter.DefaultUnit == "kN")
                {
                    // Example: 10 typed in tons is stored as 98.1 kN.
                    parameter.Value = _pressureUnit == PressureUnit.kN ? double.Parse("".GetPointString(_pnEditValue, _dataPointCount))
                        : double.Parse("".GetPointString(decimal.Parse(_pnEditValue) * 9.81m, _dataPointCount));
                }
                else
                    parameter.Value = double.Parse("".GetPointString(_pnEditValue, _dataPointCount));

                // With no decimal places the value is stored as an int.
                if (_dataPointCount == 0)
                    parameter.Value = Convert.ToInt32(parameter.Value);
            }

            // EnterOperation receives the converted stored value as a string, e.g. "98.1" rather
            // than the typed "10", and it runs before the dialog closes.
            parameter.EnterOperation?.Invoke(parameter.Value.ToString());
            RequestClose?.Invoke(new DialogResult(ButtonResult.Yes));//关闭对话框
        }

        private void RefreshInformation()
        {
            // Chinese shows the description, every other language the parameter key.
            DisplayContent = _translationManager.GetCurrentLanguage() == LangageType.zh_CN ? parameter.Description : parameter.ParameterKey;
            // The calculated-value text is appended after the range, so KeyEnter's parse of the
            // bracketed part still finds the bounds first.
            RangeText = parameter.RangeText + parameter.CalculateValueText;
            GetDisPlayValue();
        }

        private void GetDisPlayValue()
        {
            // A text field opens empty, and the stored string is not shown.
            if (parameter.ParameterType == typeof(string))
            {
                _innerValue = "";
                PnEditValue = "";
            }
            else if (parameter.ParameterType == typeof(int))
            {
                // Integers allow no decimals, so KeyChange accepts no digits after a point.
                _dataPointCount = 0;
                PnEditValue = parameter.Value.ToString();
            }
            else
            {
                // Decimal places: the axis's own setting for X, R, C or Z (2 when the store has
                // none), or a fixed 3 or 4.
                switch ((AxisType)parameter.AxisType)
                {
                    case AxisType.X:
                        _dataPointCount = Convert.ToInt32(_paramManager.GetByKey(ParameterCommand.XDataPointNum)?.Value ?? 2);
                        break;
                    case AxisType.R:
                        _dataPointCount = Convert.ToInt32(_paramManager.GetByKey(ParameterCommand.RDataPointNum)?.Value ?? 2);
                        break;
                    case AxisType.C:
                        _dataPointCount = Convert.ToInt32(_paramManager.GetByKey(ParameterCommand.CDataPointNum)?.Value ?? 2);
                        break;
                    case AxisType.Z:
                        _dataPointCount = Convert.ToInt32(_paramManager.GetByKey(ParameterCommand.ZDataPointNum)?.Value ?? 2);
                        break;
                    case AxisType.FixedFour:
                        _dataPointCount = 4;
                        break;
                    case AxisType.FixedThree:
                        _dataPointCount = 3;
                        break;
                }

                // The inch display gets one extra place, e.g. with 2 places 100 mm shows as 3.940,
                // while KeyEnter converts back at _dataPointCount places.
                if (IsLengthUnit(parameter.DefaultUnit))
                {
                    PnEditValue = _lengthUnit == LengthUnit.mm ? "".GetPointString(parameter.Value.ToString(), _dataPointCount)
                        : "".GetPointString(decimal.Parse(parameter.Value.ToString()) * 0.0394m, _dataPointCount + 1);
                }
                else if (parameter.DefaultUnit == "kN")
                {
                    // Tons show as kN / 9.81, e.g. 98.1 kN as 10.
                    PnEditValue = _pressureUnit == PressureUnit.kN ? "".GetPointString(parameter.Value.ToString(), _dataPointCount)
                        : "".GetPointString(decimal.Parse(parameter.Value.ToString()) / 9.81m, _dataPointCount);
                }
                else
                    PnEditValue = "".GetPointString(parameter.Value.ToString(), _dataPointCount);
            }

            // Sets CheckCorrect for the starting value before any key is pressed.
            if (parameter.CheckValue != null)
                CheckCorrect = parameter.CheckValue(StrInput ? _innerValue : _pnEditValue);
        }

        #region IDialogAware
        public bool CanCloseDialog()
        {
            // The dialog never refuses to close.
            return true;
        }

        public void OnDialogClosed()
        {
        }

        public void OnDialogOpened(IDialogParameters parameters)
        {
            // The caller must pass the Parameter under the key "Parameters", since every handler
            // uses it.
            parameter = parameters.GetValue<Parameter>("Parameters");
            // StrInput must be set before IsNotPassword, which reads it.
            StrInput = parameter.ParameterType == typeof(string);
            // A string parameter whose value is "Password" opens masked, with the placeholder cleared.
            IsNotPassword = !StrInput || parameter.Value?.ToString() != "Password";
            if (!IsNotPassword)
                parameter.Value = "";
            // Runs after the masking step, so the label, the range and the initial text reflect
            // the cleared value.
            RefreshInformation();
        }
        #endregion
    }
}
