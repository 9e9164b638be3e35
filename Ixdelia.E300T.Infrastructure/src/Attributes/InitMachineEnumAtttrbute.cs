/*
 * Records a parameter command and a flag that is false when omitted; both are read-only once the
 * attribute is constructed.
 */
using System;

namespace Ixdelia.E300T.Infrastructure.Attributes
{
    public class InitMachineEnumAtttrbute : Attribute
    {
        public InitMachineEnumAtttrbute(ParameterCommand command, bool isCommand = false)
        {
            Command = command;
            IsCommand = isCommand;
        }

        public ParameterCommand Command { get; }

        public bool IsCommand { get; }
    }
}
