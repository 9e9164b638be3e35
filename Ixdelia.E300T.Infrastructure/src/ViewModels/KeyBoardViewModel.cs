/*
 * Drives an on-screen keyboard dialog that edits one Parameter, received under the "Parameters"
 * key when the dialog opens. OnDialogOpened picks text or numeric mode, then RefreshInformation
 * fills the caption, the range label and the starting value. Key commands append to PnEditValue.
 * In text mode they also append to _innerValue, the unmasked copy, and in 中 mode letters go
 * through PinYinKeys and the CacheHelper candidate list first. Numeric entry limits decimals to
 * _dataPointCount, which GetDisPlayValue sets. KeyEnter validates the entry, clamps a failing
 * number to the bracketed range, converts it back from the display unit, writes parameter.Value,
 * runs EnterOperation and closes with Yes; HideCommand closes with No.
 */
using Ixdelia.E300T.Infrastructure.ChineseInput;
using Ixdelia.E300T.Infrastructure.Enums;
using Ixdelia.E300T.Infrastructure.Extensions;
using Ixdelia.E300T.Infrastructure.Interfaces;
using Ixdelia.E300T.Infrastructure.Models;
using Ixdelia.E300T.UI.Components;
using Ixdelia.E300T.UI.Controls;
using Ixdelia.E300T.UI.Interfaces;
using Prism.Commands;
using Prism.Dialogs;
using Prism.Ioc;
using Prism.Mvvm;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace Ixdelia.E300T.Infrastructure.ViewModels
{
    public class KeyBoardViewModel : BindableBase, IDialogAware
    {
        #region 语言切换
        private bool _Capital;
        public bool Capital
        {
            get { return _Capital; }
            set
            {
                SetProperty(ref _Capital, value);
                // The icon is updated inside the setter, so it follows every change of Capital,
                // including the one made by InputMethodCommand.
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
            // Expression-bodied property: each read builds a new command, but every one of them
            // flips the same Capital flag.
            Capital = !Capital;
        });
        #endregion



        #region 字符类型，是否为动态
        /// <summary>
        /// True for string parameters, false for numbers; set in OnDialogOpened, it picks the
        /// branch taken in KeyChange, KeyClaer and KeyEnter.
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
        /// False only when a string parameter arrives with the value "Password"; PnEditValue is
        /// then masked and _innerValue holds the real text.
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

        private string _PnUnit;
        /// <summary>
        /// 键盘单位
        /// </summary>
        public string PnUnit
        {
            get { return _PnUnit; }
            set { SetProperty(ref _PnUnit, value); }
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
        /// 键盘数据源
        /// </summary>
        public string PnEditValue
        {
            get
            {
                // When masked, the getter returns one '*' per stored character, e.g. stored "abc"
                // reads as "***". Because += reads through this getter, the stored text turns into
                // asterisks after the next keystroke, which is why the real characters are kept in
                // _innerValue.
                return _pnEditValue == null ? "" : IsNotPassword ? _pnEditValue : new string(_pnEditValue.Select(s => s = '*').ToArray());
            }
            set { SetProperty(ref _pnEditValue, value); }
        }


        /// <summary>
        /// Result of parameter.CheckValue on the current entry; it is recomputed on open, after
        /// each key and after each delete.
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
        #region 原生控件

        /// <summary>
        /// Exposed through the explicit IDialogAware.RequestClose; HideCommand invokes it with No
        /// and KeyEnter with Yes.
        /// </summary>
        private DialogCloseListener RequestClose;
        /// <summary>
        /// Display units, read once at construction; when they are not mm or kN, values are
        /// converted for display and converted back on Enter.
        /// </summary>
        private LengthUnit _lengthUnit;
        private PressureUnit _pressureUnit;
        private ParameterManager _paramManager;

        #endregion

        #region  多语言

        private ITranslationManager _translationManager;
        #endregion



        #region 中文输入
        private string _pinYinKeys = "";
        public string PinYinKeys
        {
            get { return _pinYinKeys; }
            set
            {
                // While pinyin letters are pending, the pinyin line and the candidate border are
                // shown. Clearing the keys hides both and empties Alternates, so picking a word or
                // deleting the last letter also removes the candidates.
                SetProperty(ref _pinYinKeys, value);

                if (string.IsNullOrEmpty(_pinYinKeys))
                {
                    PinYin = Visibility.Hidden;
                    BorderSelect = Visibility.Hidden;
                    Alternates.Clear();
                }
                else
                {
                    PinYin = Visibility.Visible;
                    BorderSelect = Visibility.Visible;
                }
            }
        }

        private Visibility _pinYin = Visibility.Hidden;
        public Visibility PinYin
        {
            get { return _pinYin; }
            set { SetProperty(ref _pinYin, value); }
        }

        /// <summary>
        /// Candidate words for the current pinyin; each item carries SelectChineseCommand as its
        /// ClickedCommand.
        /// </summary>
        private ObservableCollection<CandidateWords> _alternates = new ObservableCollection<CandidateWords>();
        public ObservableCollection<CandidateWords> Alternates
        {
            get { return _alternates; }
            set { SetProperty(ref _alternates, value); }
        }

        private Visibility _borderSelect = Visibility.Hidden;
        public Visibility BorderSelect
        {
            get { return _borderSelect; }
            set { SetProperty(ref _borderSelect, value); }
        }

        /// <summary>
        /// Holds either "En" or "中"; KeyChange and KeyClaer compare against these exact strings,
        /// and AvailableInputMethod always shows the other one.
        /// </summary>
        private string _currentInputMethod = "En";
        public string CurrentInputMethod
        {
            get { return _currentInputMethod; }
            set { SetProperty(ref _currentInputMethod, value); }
        }

        private string _availableInputMethod = "中";
        public string AvailableInputMethod
        {
            get { return _availableInputMethod; }
            set { SetProperty(ref _availableInputMethod, value); }
        }

        #endregion


        public DelegateCommand InputMethodCommand => new DelegateCommand(() =>
        {
            //切换到中文
            if (CurrentInputMethod == "En")
            {
                CurrentInputMethod = "中";
                AvailableInputMethod = "En";
                Capital = true;
            }
            else
            {
                CurrentInputMethod = "En";
                AvailableInputMethod = "中";
                Capital = false;
            }
        });


        #region Command
        public ICommand LoadCommand { get; }
        public ICommand KeyDowmCommand { get; }
        public ICommand RefreshCommand { get; }
        public ICommand ClearCommand { get; }
        public ICommand EnterCommand { get; }
        public ICommand EnterNextCommand { get; }
        public ICommand HideCommand { get; }
        public ICommand MouseDownCommand { get; }
        public ICommand SelectChineseCommand { get; }

        public ICommand PopupHelperCommand { get; }

        #endregion
        DialogCloseListener IDialogAware.RequestClose => RequestClose;

        /// <summary>
        /// Number of decimals allowed and shown for numeric values. It is 0 for int parameters and
        /// 2 for doubles without an axis; otherwise it comes from the axis settings or a fixed 3 or
        /// 4.
        /// </summary>
        private int _dataPointCount = 0;
        /// <summary>
        /// While true, the next key press replaces the shown value instead of appending to it;
        /// KeyRefresh sets it again, and the first key or delete clears it.
        /// </summary>
        private bool isFirstInput = true;
        public KeyBoardViewModel(IContainerProvider _provider)
        {
            _paramManager = _provider.Resolve<ParameterManager>();
            var _appConfig = _provider.Resolve<IFileManager<TheApp>>();

            // Only the first record returned by Import() is used; if it returns no records, the
            // indexing fails and the keyboard cannot be constructed.
            _lengthUnit = _appConfig.Import()[0].CurrentLengthUnit;
            _pressureUnit = _appConfig.Import()[0].CurrentPressureUnit;

            _translationManager = ContainerLocator.Container.Resolve<ITranslationManager>();

            KeyDowmCommand = new DelegateCommand<object>(KeyChange);

            HideCommand = new DelegateCommand(() =>
            {
                RequestClose.Invoke(new DialogResult(ButtonResult.No));
            });
            RefreshCommand = new DelegateCommand(KeyRefresh);
            ClearCommand = new DelegateCommand(KeyClaer);
            EnterCommand = new DelegateCommand(KeyEnter);
            EnterNextCommand = new DelegateCommand(KeyEnterNext);
            SelectChineseCommand = new DelegateCommand<object>(SelectChinese);
        }

        /// <summary>
        /// Appends the chosen word to both buffers, then clears PinYinKeys, which hides the
        /// candidate area. CheckCorrect is not recomputed here; it updates on the next key or
        /// delete.
        /// </summary>
        private void SelectChinese(object obj)
        {
            PnEditValue += obj.ToString();
            _innerValue += obj.ToString();

            PinYinKeys = "";
        }

        private void KeyChange(object key)
        {
            // The first keystroke after opening or a refresh wipes the preset value, so typing
            // replaces it rather than extending it.
            if (isFirstInput)
            {
                PnEditValue = "";
                isFirstInput = false;
            }


            if (StrInput && CurrentInputMethod == "En")
            {
                PnEditValue += key?.ToString();
                _innerValue += key.ToString();
            }
            else if (StrInput && CurrentInputMethod == "中")
            {
                // In 中 mode letters build the lowercased pinyin string and refresh the candidates,
                // while other characters go straight into the text. Convert.ToChar requires each
                // key to be a single character.
                if (char.IsLetter(Convert.ToChar(key)))
                {
                    PinYinKeys += key.ToString().ToLower();
                    UpdateAlternates();
                }
                else
                {
                    PnEditValue += key?.ToString();
                    _innerValue += key.ToString();
                }
            }
            else
            {
                // Numeric mode edits only PnEditValue; _innerValue is left as it was loaded.
                switch (key.ToString())
                {
                    // A decimal point is added only once. On empty text it becomes "0.", e.g. "" →
                    // "0.", "12" → "12.", and "1.5" stays unchanged.
                    case ".":
                        if (!PnEditValue.Contains("."))
                        {
                            if (PnEditValue.Length > 0)
                                PnEditValue = PnEditValue.Insert(PnEditValue.Length, ".");

                            else
                                PnEditValue = "0.";
                        }
                        break;
                    // Toggles the sign. If a '-' appears anywhere, the first character is removed;
                    // otherwise a '-' is prefixed, e.g. "5" → "-5" → "5".
                    case "±":
                        if (PnEditValue.Contains("-"))
                            PnEditValue = PnEditValue.Remove(0, 1);
                        else
                            PnEditValue = PnEditValue.Insert(0, "-");
                        break;
                    default:
                        // After a point, digits are accepted only while the fractional part is
                        // shorter than _dataPointCount. With 2 decimals, "3.14" ignores a further
                        // digit; with 0 decimals, no digit can follow a point.
                        if (PnEditValue.Contains("."))
                        {
                            if (PnEditValue.Split('.', StringSplitOptions.None)[1].Length < _dataPointCount)
                            {
                                PnEditValue += key.ToString();
                            }
                        }
                        else
                            PnEditValue += key.ToString();
                        break;
                }
            }

            // Typed text is checked as entered, not as masked.
            if (parameter.CheckValue != null)
                CheckCorrect = parameter.CheckValue(StrInput ? _innerValue : _pnEditValue);
        }


        private void KeyRefresh()
        {
            // Restores the calculated value when one exists and is not -10000, converting units as
            // the display does. For example, 10 with a non-mm length unit gives 10 × 0.0394 =
            // 0.394, formatted to _dataPointCount decimals. The (double) cast requires
            // CalculateValue to be a boxed double.
            if (parameter.CalculateValue != null && (double)parameter.CalculateValue != -10000d)
            {
                if (parameter.DefaultUnit == "mm" || parameter.DefaultUnit == "mm/s" || parameter.DefaultUnit == "mm/s2")
                {
                    PnEditValue = _lengthUnit == LengthUnit.mm ? StringExtension.GetPointString<object>("", parameter.CalculateValue, _dataPointCount)
                     : StringExtension.GetPointString("", decimal.Parse(parameter.CalculateValue.ToString()) * 0.0394m, _dataPointCount);
                }
                else if (parameter.DefaultUnit == "kN")
                {
                    PnEditValue = _pressureUnit == PressureUnit.kN ? StringExtension.GetPointString<object>("", parameter.CalculateValue, _dataPointCount)
                    : StringExtension.GetPointString("", decimal.Parse(parameter.CalculateValue.ToString()) / 9.81m, _dataPointCount);
                }
                else
                    PnEditValue = Math.Round((double)parameter.CalculateValue, _dataPointCount).ToString();
            }
            else
            {
                // Without a usable calculated value, the stored parameter value, caption and range
                // are reloaded.
                RefreshInformation();
            }

            // The restored value is shown, but the next key press replaces it.
            isFirstInput = true;

        }

        private void KeyClaer()
        {
            // With pending pinyin in 中 mode, Clear removes the last pinyin letter and refreshes
            // the candidates; emptying it hides them through the PinYinKeys setter.
            if (StrInput && CurrentInputMethod == "中" && !string.IsNullOrEmpty(_pinYinKeys))
            {
                PinYinKeys = PinYinKeys.Remove(PinYinKeys.Length - 1, 1);
                UpdateAlternates();
            }
            else
            {
                if (!string.IsNullOrEmpty(_pnEditValue))
                {
                    // Otherwise the last character is removed from the display and, in text mode,
                    // from _innerValue too, so both keep the same length.
                    PnEditValue = PnEditValue.Remove(_pnEditValue.Length - 1, 1);
                    if (StrInput) _innerValue = _innerValue.Remove(_innerValue.Length - 1, 1);
                }

                // A delete counts as the first input, so a later key appends to what is left
                // instead of clearing it.
                if (isFirstInput)
                    isFirstInput = false;

                if (parameter.CheckValue != null)
                    CheckCorrect = parameter.CheckValue(StrInput ? _innerValue : _pnEditValue);
            }

        }

        private Parameter parameter;
        private void KeyEnter()
        {
            // A missing CheckValue counts as valid.
            CheckCorrect = parameter.CheckValue == null || parameter.CheckValue(_pnEditValue);
            if (!CheckCorrect)
            {
                // Invalid text is never saved: Enter returns and the dialog stays open.
                if (parameter.ParameterType == typeof(string)) return;
                try
                {
                    //更新可能已经变化的区间范围
                    int num1 = RangeText.IndexOf(']');
                    int num2 = RangeText.Length;
                    // RangeText is expected to start with '[' and hold "min,max]" before any other
                    // text. For example, "[0,100]mm" → "0,100" → min 0, max 100. Any parse failure
                    // returns without saving, leaving the dialog open.
                    string strTmp = RangeText.Remove(num1, num2 - num1).Remove(0, 1);

                    double min = Convert.ToDouble(strTmp.Split(',', StringSplitOptions.None)[0]);//最小值
                    double max = Convert.ToDouble(strTmp.Split(',', StringSplitOptions.None)[1]);//最大值

                    // A failing number is clamped to the nearer bound rather than rejected, e.g.
                    // 150 with [0,100] becomes 100 and is then saved.
                    if (Convert.ToDouble(_pnEditValue) > max)
                    {
                        _pnEditValue = max.ToString();
                    }
                    if (Convert.ToDouble(_pnEditValue) < min)
                    {
                        _pnEditValue = min.ToString();
                    }
                }
                catch (Exception)
                {
                    return;
                }

            }


            // Text is saved from PnEditValue when plain and from _innerValue when masked, since
            // the masked display holds asterisks.
            if (parameter.ParameterType == typeof(string))
            {
                if (IsNotPassword)
                    parameter.Value = PnEditValue;
                else
                    parameter.Value = _innerValue;
            }
            else
            {
                // Length and force values are converted back from the display unit by dividing by
                // 0.0394 or multiplying by 9.81. For example, 0.394 shown → 0.394 / 0.0394 = 10.
                // The result is formatted by GetPointString to _dataPointCount decimals and parsed
                // back to a double.
                if (parameter.DefaultUnit == "mm" || parameter.DefaultUnit == "mm/s" || parameter.DefaultUnit == "mm/s2")
                {
                    parameter.Value = _lengthUnit == LengthUnit.mm ? double.Parse(StringExtension.GetPointString("", PnEditValue, _dataPointCount))
                    : double.Parse(StringExtension.GetPointString("", decimal.Parse(PnEditValue) / 0.0394m, _dataPointCount));
                }
                else if (parameter.DefaultUnit == "kN")
                {
                    parameter.Value = _pressureUnit == PressureUnit.kN ? double.Parse(StringExtension.GetPointString("", PnEditValue, _dataPointCount))
                    : double.Parse(StringExtension.GetPointString("", decimal.Parse(PnEditValue) * 9.81m, _dataPointCount));
                }
                else
                    parameter.Value = double.Parse(StringExtension.GetPointString("", PnEditValue, _dataPointCount));

                // With no decimals the value is stored as an Int32. Convert.ToInt32 rounds halves
                // to even, e.g. 2.5 → 2.
                if (_dataPointCount == 0)
                {
                    parameter.Value = Convert.ToInt32(parameter.Value);
                }
            }

            // EnterOperation receives the saved value as a string before the dialog closes with
            // Yes.
            if (parameter.EnterOperation != null)
                parameter.EnterOperation(parameter.Value.ToString());

            RequestClose.Invoke(new DialogResult(ButtonResult.Yes));//关闭对话框
        }

        private void KeyEnterNext()
        {

            // Performs exactly the same steps as KeyEnter.
            KeyEnter();
        }
        /// <summary>
        /// Unmasked copy of the entry. For numbers it is set only when the value loads.
        /// </summary>
        private string _innerValue;
        /// <summary>
        /// Rebuilds the caption, the range label and the initial value from parameter, so parameter
        /// must already be set by OnDialogOpened. KeyEnter later parses the bounds from the
        /// RangeText built here.
        /// </summary>
        private void RefreshInformation()
        {
            GetDisPlayContent();
            RangeText = parameter.RangeText + parameter.CalculateValueText;
            GetDisPlayValue();
        }

        private void GetDisPlayValue()
        {
            // Text entry always starts empty, so an existing string value is not preloaded.
            if (parameter.ParameterType == typeof(string))
            {
                _innerValue = "";
                PnEditValue = "";
            }
            else if (parameter.ParameterType == typeof(int))
            {
                _dataPointCount = 0;
                PnEditValue = parameter.Value.ToString();
                _innerValue = PnEditValue;
            }
            else if (parameter.ParameterType == typeof(double))
            {
                // The decimal count comes from AxisType: 2 if it is absent, the configured
                // per-axis count for X, R, C and Z, or a fixed 4 or 3. Any other axis value keeps
                // the previous count.
                if (!parameter.AxisType.HasValue)
                    _dataPointCount = 2;
                else
                {
                    var at = (AxisType)(parameter.AxisType.Value);

                    switch (at)
                    {
                        case AxisType.X:
                            _dataPointCount = Convert.ToInt32(_paramManager.GetByKey(ParameterCommand.XDataPointNum).Value);
                            break;
                        case AxisType.R:
                            _dataPointCount = Convert.ToInt32(_paramManager.GetByKey(ParameterCommand.RDataPointNum).Value);
                            break;
                        case AxisType.C:
                            _dataPointCount = Convert.ToInt32(_paramManager.GetByKey(ParameterCommand.CDataPointNum).Value);
                            break;
                        case AxisType.Z:
                            _dataPointCount = Convert.ToInt32(_paramManager.GetByKey(ParameterCommand.ZDataPointNum).Value);
                            break;
                        case AxisType.FixedFour:
                            _dataPointCount = 4;  // 固定4位数
                            break;
                        case AxisType.FixedThree:
                            _dataPointCount = 3;  // 固定3位数
                            break;
                    }
                }

                if (parameter.DefaultUnit == "mm" || parameter.DefaultUnit == "mm/s" || parameter.DefaultUnit == "mm/s2")
                {
                    // A non-mm length display multiplies by 0.0394 and keeps one extra decimal,
                    // e.g. 10 at 2 decimals → 0.394 formatted to 3 places.
                    PnEditValue = _lengthUnit == LengthUnit.mm ? StringExtension.GetPointString<string>("", parameter.Value.ToString(), _dataPointCount)
                      : StringExtension.GetPointString("", decimal.Parse(parameter.Value.ToString()) * 0.0394m, _dataPointCount + 1);
                }
                else if (parameter.DefaultUnit == "kN")
                {
                    // A non-kN force display divides by 9.81 and keeps the same number of
                    // decimals.
                    PnEditValue = _pressureUnit == PressureUnit.kN ? StringExtension.GetPointString<string>("", parameter.Value.ToString(), _dataPointCount)
                   : StringExtension.GetPointString("", decimal.Parse(parameter.Value.ToString()) / 9.81m, _dataPointCount);
                }
                else
                    PnEditValue = StringExtension.GetPointString<string>("", parameter.Value.ToString(), _dataPointCount);

                _innerValue = PnEditValue;
            }


            // Initial validity is checked on the loaded display text, so an out-of-range stored
            // value shows as incorrect from the start.
            if (parameter.CheckValue != null)
                CheckCorrect = parameter.CheckValue(_pnEditValue);
        }
        private void GetDisPlayContent()
        {
            var lan = _translationManager.GetCurrentLanguage();

            // A Chinese UI shows the parameter's Description; every other language shows its
            // ParameterKey.
            DisplayContent = lan == LangageType.zh_CN ? parameter.Description : parameter.ParameterKey;
        }



        public static readonly string[] EmptyAlternates = new string[0];
        private void UpdateAlternates()
        {
            // Candidates are looked up for the whole pinyin string. When the cache has no entry,
            // the previous list stays shown.
            string[] alternates = CacheHelper.Get(_pinYinKeys);
            if (alternates != null)
            {
                Alternates.Clear();

                foreach (var item in alternates)
                {
                    Alternates.Add(new CandidateWords() { KeyWord = item, ClickedCommand = SelectChineseCommand });
                }
            }
        }


        #region IDialogAware
        public bool CanCloseDialog()
        {
            return true;
        }

        public void OnDialogClosed()
        {
        }

        public void OnDialogOpened(IDialogParameters parameters)
        {
            // Must run before any key command, because every handler dereferences parameter.
            parameter = parameters.GetValue<Parameter>("Parameters");

            if (parameter.ParameterType == typeof(string))
            {
                StrInput = true;
                // A string value of "Password" marks masked entry, and the value is replaced by an
                // empty string so the marker is not kept as text.
                IsNotPassword = parameter.Value?.ToString() != "Password";
                if (!IsNotPassword)
                    parameter.Value = "";
            }
            else
            {
                StrInput = false;
                IsNotPassword = true;
            }

            RefreshInformation();
        }
        #endregion
    }
}
