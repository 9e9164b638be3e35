/*
 * Builds UpMoudle objects and converts them to MouldDS records. Both constructors resolve
 * ParameterManager from the Prism container, which must be ready first, and set the six Parameter
 * fields to Clone() results of the templates stored under the punch commands. The BasicInfo
 * constructor then takes name, creation time, image text and shape-dependent values from its
 * argument; ToMouldDS goes the other way, turning ShapeType into its name text and the six values
 * into floats.
 */
using Ixdelia.E300T.Infrastructure.Attributes;
using Ixdelia.E300T.Infrastructure.Enums;
using Ixdelia.E300T.Infrastructure.Interfaces;
using Ixdelia.E300T.Infrastructure.StaticMethods;
using Newtonsoft.Json;
using Prism.Ioc;
using Prism.Mvvm;
using System;
using System.Reflection;

namespace Ixdelia.E300T.Infrastructure.Models
{
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    public partial class UpMoudle : BindableBase, IEqual<UpMoudle>, ICloneable, IEqualEntity<UpMoudle>
    {

        public UpMoudle()
        {
            ParameterManager parameterManager = ContainerLocator.Container.Resolve<ParameterManager>();
            // Fields are assigned directly rather than through the properties, so no
            // PropertyChanged is raised while the object is being built.
            _height = parameterManager.GetByKey(ParameterCommand.PunchHeight).Clone() as Parameter;
            _Width = parameterManager.GetByKey(ParameterCommand.PunchWidth).Clone() as Parameter;
            _ra = parameterManager.GetByKey(ParameterCommand.PunchRadius).Clone() as Parameter;
            _angle = parameterManager.GetByKey(ParameterCommand.PunchAngle).Clone() as Parameter;

            _hemHeight = parameterManager.GetByKey(ParameterCommand.PunchHemHeight).Clone() as Parameter;
            _hemWidth = parameterManager.GetByKey(ParameterCommand.PunchHemWidth).Clone() as Parameter;
        }

        public UpMoudle(BasicInfo bi)
        {
            ParameterManager parameterManager = ContainerLocator.Container.Resolve<ParameterManager>();
            _height = parameterManager.GetByKey(ParameterCommand.PunchHeight).Clone() as Parameter;
            _Width = parameterManager.GetByKey(ParameterCommand.PunchWidth).Clone() as Parameter;
            _ra = parameterManager.GetByKey(ParameterCommand.PunchRadius).Clone() as Parameter;
            _angle = parameterManager.GetByKey(ParameterCommand.PunchAngle).Clone() as Parameter;

            _hemHeight = parameterManager.GetByKey(ParameterCommand.PunchHemHeight).Clone() as Parameter;
            _hemWidth = parameterManager.GetByKey(ParameterCommand.PunchHemWidth).Clone() as Parameter;

            UpMoudleName = bi.ID;
            // A null date leaves DateTimeCreated at DateTime.MinValue; a non-null string is parsed
            // with the current culture, and text it cannot read throws FormatException.
            if (bi.date != null)
                DateTimeCreated = DateTime.Parse(bi.date);
            ImageStr = bi.imageStr;
            PunchType type = PunchType.STANDARD_PUNCH;
            // Shape numbers 0 and 2 take height, angle and radius from bi; 1 takes none, and any
            // other number keeps STANDARD_PUNCH. Width and hem sizes are never taken from bi.
            switch (bi.shapeType)
            {
                case 0:
                    type = PunchType.STANDARD_PUNCH;
                    Height.Value = bi.height;
                    Angle.Value = bi.angle;
                    Ra.Value = bi.radius;
                    break;
                case 1:
                    type = PunchType.STANDARD_HEM_PUNCH;
                    break;
                case 2:
                    type = PunchType.STANDARD_AIR_HEM_PUNCH;
                    Height.Value = bi.height;
                    Angle.Value = bi.angle;
                    Ra.Value = bi.radius;
                    break;
            }
            // Set last so the setter acts on the filled Parameters: for shapeType 1 it zeroes Ra
            // and Angle.
            ShapeType = type;
        }



        /// <summary>
        /// A ShapeType outside the three cases leaves type at its initial value; each Value passes
        /// through Convert.ToSingle, and a null Parameter field throws NullReferenceException.
        /// </summary>
        public MouldDS ToMouldDS()
        {
            MouldDS bi = new MouldDS();
            string type = "";
            switch (ShapeType)
            {
                case PunchType.STANDARD_PUNCH:
                    type = "STANDARD_PUNCH";
                    break;
                case PunchType.STANDARD_HEM_PUNCH:
                    type = "STANDARD_HEM_PUNCH";
                    break;
                case PunchType.STANDARD_AIR_HEM_PUNCH:
                    type = "STANDARD_AIR_HEM_PUNCH";
                    break;
            }
            bi.type = type;
            bi.height = Convert.ToSingle(Height.Value);
            bi.width = Convert.ToSingle(Width.Value);
            bi.radius = Convert.ToSingle(Ra.Value);
            bi.angle = Convert.ToSingle(Angle.Value);
            bi.hem_height = Convert.ToSingle(HemHeight.Value);
            bi.hem_width = Convert.ToSingle(HemWidth.Value);
            return bi;
        }




    }
}
