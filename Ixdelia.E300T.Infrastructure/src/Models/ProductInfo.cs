/*
 * Holds a lightweight, bindable summary of a product for list display: id, name, product type,
 * step count, UpMoudleId, DownMoudleId, length, thickness, creation time and selection state. Each
 * setter except Name's goes through SetProperty and raises change notification.
 */
using Ixdelia.E300T.Infrastructure.Enums;
using Ixdelia.E300T.Infrastructure.Extensions;
using Ixdelia.E300T.Infrastructure.Interfaces;
using Newtonsoft.Json;
using Prism.Mvvm;
using System;

namespace Ixdelia.E300T.Infrastructure.Models
{
    public class ProductInfo : BindableBase, IShow
    {
        private int _id;
        public int Id
        { get => _id; set => SetProperty(ref _id, value); }

        private string _programName;
        /// <summary>
        /// Name shares _programName with ProgramName. Its getter returns the same string, and null
        /// stays null through ?., but its setter skips notification.
        /// </summary>
        public string Name
        {
            get => _programName?.ToString();
            set => _programName = value;
        }

        public string ProgramName
        { get => _programName; set => SetProperty(ref _programName, value); }

        private ProductType _productType;

        public ProductType ProductType
        { get => _productType; set => SetProperty(ref _productType, value); }


        private int _stepNumber;
        public int StepNumber
        { get => _stepNumber; set => SetProperty(ref _stepNumber, value); }



        private int _upMoudleId;
        public int UpMoudleId
        {
            get => _upMoudleId; set => SetProperty(ref _upMoudleId, value);
        }

        private int _downMoudleId;
        public int DownMoudleId
        { get => _downMoudleId; set => SetProperty(ref _downMoudleId, value); }


        private double _length;
        public double Length
        {
            get => _length; set => SetProperty(ref _length, value);
        }

        private DateTime _dateTimeCreated;
        public DateTime DateTimeCreated
        {
            get => _dateTimeCreated; set => SetProperty(ref _dateTimeCreated, value);
        }



        private double _thickness;
        public double Thickness
        {
            get => _thickness; set => SetProperty(ref _thickness, value);
        }



        private bool _IsSelected;
        public bool IsSelected
        {
            get => _IsSelected; set => SetProperty(ref _IsSelected, value);
        }


        /// <summary>
        /// Leaves every field at its default: zero ids and counts, a null name, and IsSelected
        /// false.
        /// </summary>
        public ProductInfo()
        {

        }
    }
}
