/*
 * Backs a dialog that adds or edits one IO point, which has a name, an index and a direction. On
 * open it reads its title and any existing values from the dialog parameters. The title sets the
 * mode and, in add mode, the kind of point to build. In add mode AddIO publishes a new Digital or
 * Analog through AddIOParameterEvent and the dialog stays open. In edit mode it closes with OK and
 * returns the values. While the dialog is open, AddIOIndexChangedEvent can switch the kind being
 * added by changing the title.
 */
using Ixdelia.BendMaster.Infrastructure;
using Ixdelia.BendMaster.Infrastructure.Enums;
using Ixdelia.BendMaster.Infrastructure.Events;
using Ixdelia.BendMaster.Infrastructure.Models;
using Ixdelia.BendMaster.Infrastructure.ViewModelBase;
using Ixdelia.BendMaster.UI;
using Prism.Commands;
using Prism.Ioc;
using Prism.Services.Dialogs;
using System;
using System.Windows;
using System.Windows.Input;

namespace Ixdelia.BendMaster.Module.StatusMonitor.ViewModels;

public class MonitorParameterViewModel : ViewModelBase, IDialogAware
{

    private string _title;
    public string Title
    {
        get { return _title; }
        set { SetProperty(ref _title, value); }
    }
    private string _describe;
    public string Describe
    {
        get { return _describe; }
        set { SetProperty(ref _describe, value); }
    }
    /// <summary>
    /// Starts at 1, the lowest index AddIO accepts, so an untouched form passes the range check.
    /// </summary>
    private int _index = 1;
    public int Index
    {
        get { return _index; }
        set { SetProperty(ref _index, value); }
    }

    private bool _isInput = true;
    public bool IsInput
    {
        get { return _isInput; }
        set { SetProperty(ref _isInput, value); }
    }
    /// <summary>
    /// Set only on open, as the opposite of IsInput; AddIO takes the direction from IsInput alone.
    /// </summary>
    private bool _isOutput;
    public bool IsOutput
    {
        get { return _isOutput; }
        set { SetProperty(ref _isOutput, value); }
    }
    private string _errorMessage;
    public string ErrorMessage
    {
        get { return _errorMessage; }
        set { SetProperty(ref _errorMessage, value); }
    }

    /// <summary>
    /// Holds the translated caption of the confirm button; AddIO compares it with "添加" and "Add" to
    /// tell add mode from edit mode.
    /// </summary>
    private string _operateName;

    public string OperateName
    {
        get { return _operateName; }
        set { SetProperty(ref _operateName, value); }
    }
    public ICommand CanelCommand { get; }
    public ICommand AddCommand { get; }

    /// <summary>
    /// Collapsed when the title names a physical analog point and Visible otherwise; it is
    /// recomputed on open and on each kind change.
    /// </summary>
    private Visibility _outputTypeVisibility;

    public Visibility OutputTypeVisibility
    {
        get { return _outputTypeVisibility; }
        set { SetProperty(ref _outputTypeVisibility, value); }
    }

    /// <summary>
    /// Holds the last index received through AddIOIndexChangedEvent, even one outside the 0 to 3
    /// the switch handles.
    /// </summary>
    public int MonitorType { get; set; }


    public MonitorParameterViewModel(IContainerProvider provider) : base(provider)
    {
        CanelCommand = new DelegateCommand(() => { RequestClose.Invoke(new DialogResult(ButtonResult.Cancel)); });
        AddCommand = new DelegateCommand(AddIO);
    }

    private void AddIO()
    {
        // A null or empty name stops here with a translated message; nothing is published and the
        // dialog stays open.
        if(string.IsNullOrEmpty(Describe))
        {
            ErrorMessage = TranslationManager.GetTranslation("PointNameEmpty");
            return;
        }

        // Only indexes 1 to 31 inclusive are accepted (IO addresses start at 1), for example 32 is
        // rejected.
        if (Index > 31 || Index < 1)
        {
            ErrorMessage = TranslationManager.GetTranslation("PointIndexOutOfRange");
            return;
        }
        // Add mode holds only when the translated "Add" text equals one of these literals; any
        // other caption, including the translated "Confirm", falls to the edit branch.
        if (OperateName == "添加"||OperateName== "Add")
        {

            // Title is matched against both the Chinese and English text of each kind; a title
            // that matches none publishes nothing and shows no message.
            if (Title == "添加物理数字量" || Title == "AddPhysicalDigital")
            {
                Digital digital = new Digital();
                digital.Name = Describe;
                digital.Index = Index;
                digital.IOType = IsInput ? IO.Input : IO.Output;
                EventAggregator.GetEvent<AddIOParameterEvent>().Publish(digital);
            }
            else if (Title == "添加虚拟数字量" || Title == "AddVirtualDigital")
            {
                Digital digital = new Digital();
                digital.Name = Describe;
                digital.Index = Index;
                digital.IOType = IsInput ? IO.Input : IO.Output;
                EventAggregator.GetEvent<AddIOParameterEvent>().Publish(digital);
            }
            else if (Title == "添加物理模拟量" || Title == "AddPhysicalAnalog")
            {
                Analog analog = new Analog();
                analog.Name = Describe;
                analog.Index = Index;
                analog.IOType = IsInput ? IO.Input : IO.Output;
                EventAggregator.GetEvent<AddIOParameterEvent>().Publish(analog);
            }
            else if (Title == "添加虚拟模拟量" || Title == "AddVirtualAnalog")
            {
                Analog analog = new Analog();
                analog.Name = Describe;
                analog.Index = Index;
                analog.IOType = IsInput ? IO.Input : IO.Output;
                EventAggregator.GetEvent<AddIOParameterEvent>().Publish(analog);
            }
        }
        else
        {
            DialogParameters parameters = new DialogParameters();
            parameters.Add("Describe", Describe);
            parameters.Add("Index", Index);
            parameters.Add("IsInput", IsInput);
            RequestClose.Invoke(new DialogResult(ButtonResult.OK, parameters));
        }


    }
    public event Action<IDialogResult> RequestClose;

    public bool CanCloseDialog()
    {

        return true;
    }

    public void OnDialogClosed()
    {
        EventAggregator.GetEvent<AddIOIndexChangedEvent>().Unsubscribe(ChangedIndex);
    }

    public void OnDialogOpened(IDialogParameters parameters)
    {
        Title = parameters.GetValue<string>("Title");
        // Title must be supplied, since Contains is called on it; a physical analog title hides
        // the output-type choice.
        OutputTypeVisibility = (Title.Contains("物理模拟量")|| Title.Contains("PhysicalAnalog"))?Visibility.Collapsed:Visibility.Visible;
        // Each value falls back to the field's current value when the parameter yields null, so an
        // add dialog keeps the defaults of index 1 and input.
        Describe = parameters.GetValue<string>("Describe") ?? Describe;
        Index = parameters.GetValue<int?>("Index") ?? Index;
        IsInput = parameters.GetValue<bool?>("IsInput") ?? IsInput;
        IsOutput = !IsInput;
        // A title containing "Edit" or "编辑" selects the Confirm caption, and with it edit mode in
        // AddIO.
        OperateName = Title.Contains("Edit")||Title.Contains("编辑") ? TranslationManager.GetTranslation("Confirm") : TranslationManager.GetTranslation("Add");


        EventAggregator.GetEvent<AddIOIndexChangedEvent>().Subscribe(ChangedIndex);
    }

    /// <summary>
    /// For example, index 2 sets the translated AddPhysicalAnalog title, and a title containing
    /// "PhysicalAnalog" or "物理模拟量" collapses the output-type choice. An index outside 0 to 3 leaves
    /// the title unchanged.
    /// </summary>
    private void ChangedIndex(int index)
    {
        MonitorType = index;
        switch (index)
        {
            case 0:

                Title = TranslationManager.GetTranslation("AddPhysicalDigital");
                break;
            case 1:
                Title = TranslationManager.GetTranslation("AddVirtualDigital");
                break;
            case 2:
                Title = TranslationManager.GetTranslation("AddPhysicalAnalog");
                break;
            case 3:
                Title = TranslationManager.GetTranslation("AddVirtualAnalog");
                break;
        }
        OutputTypeVisibility = (Title.Contains("物理模拟量")|| Title.Contains("PhysicalAnalog"))?Visibility.Collapsed:Visibility.Visible;
    }
}
