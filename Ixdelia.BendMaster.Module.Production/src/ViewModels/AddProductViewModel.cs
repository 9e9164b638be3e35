/*
 * Dialog view model that imports one bending program from the machine as a new Product. The user
 * enters a program name. Comfirm asks the bending machine service for that program's text,
 * converts it with OPCUAProductConverter, stamps the name on the result, and closes the dialog
 * with OK and the product. Cancel closes with no data. OnDialogOpened reloads the stored product
 * list each time the dialog opens.
 */
using Ixdelia.BendMaster.Infrastructure.Interfaces;
using Ixdelia.BendMaster.Infrastructure.ViewModelBase;
using Ixdelia.BendMaster.Infrastructure.Models;
using Ixdelia.BendMaster.UI.Interfaces;

using Prism.Commands;
using Prism.Ioc;
using Prism.Services.Dialogs;
using Panuon.WPF.UI;

using System;
using System.Collections.Generic;
using System.Windows.Input;
using Ixdelia.BendMaster.Infrastructure.Enums;
using Ixdelia.BendMaster.Infrastructure.Utils;

namespace Ixdelia.BendMaster.Module.Production.ViewModels
{
    public class AddProductViewModel : DetailPageViewModelBase, IDialogAware
    {
        #region 字段
        private Product _product;
        private string _programName;
        #endregion
        #region 属性
        private readonly ITranslationManager translationManager;
        private readonly IFileManager<Material> materialManager;
        private readonly IFileManager<Product> productManager;
        private List<Product> _productList;
        private bool _publishNew;
        private IDialogService _dialogService;
        private IBendingMachine _bendingMachineService;
        public Product newProduct
        {
            get { return _product; }
            set { SetProperty(ref _product, value); }
        }

        public string ProgramName
        {
            get { return _programName; }
            set { SetProperty(ref _programName, value); }
        }
        #endregion
        #region 命令
        public ICommand ConfirmCommand { get; }

        public ICommand CancelCommand { get; }
        #endregion

        public string Title => string.Empty;

        /// <summary>
        /// The bending machine service comes in as a constructor argument, while the other services
        /// are resolved from the provider.
        /// </summary>
        public AddProductViewModel(IContainerProvider provider, IBendingMachine bendingMachine) : base(provider)
        {
            ConfirmCommand = new DelegateCommand(Comfirm);
            CancelCommand = new DelegateCommand(Cancel);
            this.translationManager = provider.Resolve<ITranslationManager>();
            this.productManager = provider.Resolve<IFileManager<Product>>();
            this.dialogService = provider.Resolve<IDialogService>();
            _bendingMachineService = bendingMachine;
        }

        public event Action<IDialogResult> RequestClose;

        protected virtual void RaiseRequestClose(IDialogResult dialogResult)
        {
            RequestClose?.Invoke(dialogResult);
        }

        public bool CanCloseDialog()
        {
            return true;
        }

        public void OnDialogClosed()
        {

        }

        public void OnDialogOpened(IDialogParameters parameters)
        {
            _productList = productManager.Import();
        }
        private void Cancel()
        {
            RaiseRequestClose(new DialogResult(ButtonResult.Cancel));
        }
        private void Comfirm()
        {
            // A null or empty name stops here with a tip message and the dialog stays open; a name
            // made only of spaces passes this check and is sent to the machine.
            if (string.IsNullOrEmpty(ProgramName)) { MessageShow(MessageBoxStyle.Tip, "程序名不可为空!", null); return; }
            string programString = "";
            // GetProgramInfo fills programString through the ref argument and reports success by
            // its return value; on false the string is ignored.
            if (_bendingMachineService.GetProgramInfo(ProgramName, ref programString) == false) // 尝试从机器下载
            {
                this.MessageShow(MessageBoxStyle.Tip, "没有找到对应的程序", null);
                return;
            }
            else
            {
                newProduct = OPCUAProductConverter.ConvertToProduct(programString);
                // The converted product gets the name the user typed, so BendProgramName matches
                // the program requested from the machine.
                newProduct.BendProgramName = ProgramName;
                DialogParameters parameters = new DialogParameters();
                // The caller receives ProductAdded set to true, together with the converted
                // product under the NewProduct key.
                parameters.Add("ProductAdded",true);
                parameters.Add("NewProduct",newProduct);
                RaiseRequestClose(new DialogResult(ButtonResult.OK, parameters));
            }


        }
    }
}
