// Stand-in for Crestron's SIMPL+ runtime (Crestron.Logos.SplusObjects, Crestron.Logos.SplusLibrary): the base
// class and signal types that a compiled SIMPL+ module uses, and the host side (SetValue on parameters and
// inputs, Value and Changed on outputs) with which a program joins its signals, as a SIMPL program does on a
// processor. Events run on the caller's thread. Not Crestron's code.
using System;
using System.Collections.Generic;
using Crestron.Logos.SplusLibrary;
using Crestron.SimplSharp;

namespace Crestron.Logos.SplusLibrary
{
    public class SplusExecutionContext
    {
        public int SourceCodeLine { get; set; }
    }
}

namespace Crestron.Logos.SplusObjects
{
    public enum CrestronStringEncoding
    {
        eEncodingASCII
    }

    public class SignalEventArgs : EventArgs
    {
    }

    public class InputChangeHandlerWrapper
    {
        private readonly Func<object, object> _handler;

        public InputChangeHandlerWrapper(Func<object, object> handler, bool isStatic)
        {
            _handler = handler;
        }

        public void Invoke()
        {
            _handler(new SignalEventArgs());
        }
    }

    public abstract class InputSignal<T>
    {
        protected readonly List<InputChangeHandlerWrapper> Handlers = new List<InputChangeHandlerWrapper>();

        protected InputSignal(uint index, SplusObject owner)
        {
        }

        public T Value { get; private set; }

        // Host side: the joined signal changes, and the module's change handlers run.
        public void SetValue(T value)
        {
            Value = value;
            foreach (var handler in Handlers)
            {
                handler.Invoke();
            }
        }
    }

    public class AnalogInput : InputSignal<ushort>
    {
        public AnalogInput(uint index, SplusObject owner) : base(index, owner)
        {
        }

        public List<InputChangeHandlerWrapper> OnAnalogChange => Handlers;

        public ushort UshortValue => Value;
    }

    public class StringInput : InputSignal<string>
    {
        /// <summary>
        /// maxLength is ignored here, so longer strings are kept whole, unlike SIMPL+, which
        /// truncates a string input to its declared length.
        /// </summary>
        public StringInput(uint index, int maxLength, SplusObject owner) : base(index, owner)
        {
        }

        public List<InputChangeHandlerWrapper> OnSerialChange => Handlers;

        public override string ToString()
        {
            return Value;
        }
    }

    public class StringParameter : InputSignal<string>
    {
        public StringParameter(uint index, SplusObject owner) : base(index, owner)
        {
        }

        public override string ToString()
        {
            return Value;
        }
    }

    public abstract class OutputSignal<T>
    {
        private T _value;

        protected OutputSignal(uint index, SplusObject owner)
        {
        }

        // Host side: raised each time the module drives the output.
        public event Action<T> Changed;

        public T Value
        {
            get => _value;
            set
            {
                _value = value;
                Changed?.Invoke(value);
            }
        }
    }

    public class DigitalOutput : OutputSignal<ushort>
    {
        public DigitalOutput(uint index, SplusObject owner) : base(index, owner)
        {
        }
    }

    public class AnalogOutput : OutputSignal<ushort>
    {
        public AnalogOutput(uint index, SplusObject owner) : base(index, owner)
        {
        }
    }

    public class StringOutput : OutputSignal<string>
    {
        public StringOutput(uint index, SplusObject owner) : base(index, owner)
        {
        }

        public void UpdateValue(string value)
        {
            Value = value;
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class SplusStructAttribute : Attribute
    {
        public SplusStructAttribute(int index, bool isNvram, bool isLocal)
        {
        }
    }

    public class SplusStructureBase
    {
        public SplusStructureBase(SplusObject caller)
        {
        }

        public void PopulateCustomAttributeList(bool isRoot)
        {
        }
    }

    public abstract class SplusObject
    {
        // The module's signals by index, as the SIMPL program joins them.
        public readonly Dictionary<uint, DigitalOutput> m_DigitalOutputList = new Dictionary<uint, DigitalOutput>();
        public readonly Dictionary<uint, AnalogInput> m_AnalogInputList = new Dictionary<uint, AnalogInput>();
        public readonly Dictionary<uint, AnalogOutput> m_AnalogOutputList = new Dictionary<uint, AnalogOutput>();
        public readonly Dictionary<uint, StringInput> m_StringInputList = new Dictionary<uint, StringInput>();
        public readonly Dictionary<uint, StringOutput> m_StringOutputList = new Dictionary<uint, StringOutput>();
        public readonly Dictionary<uint, StringParameter> m_ParameterList = new Dictionary<uint, StringParameter>();

        protected SplusStructureBase NVRAM;

        protected SplusObject(string instanceName, string referenceId, CrestronStringEncoding encodingType)
        {
        }

        public abstract object FunctionMain(object obj);

        public abstract void LogosSplusInitialize();

        public abstract void LogosSimplSharpInitialize();

        protected SplusExecutionContext SplusThreadStartCode(SignalEventArgs args)
        {
            return new SplusExecutionContext();
        }

        protected SplusExecutionContext SplusSimplSharpDelegateThreadStartCode()
        {
            return new SplusExecutionContext();
        }

        protected SplusExecutionContext SplusFunctionMainStartCode()
        {
            return new SplusExecutionContext();
        }

        /// <summary>
        /// Returns at once in this stub, whereas Crestron's call blocks until the program's
        /// initialization has finished.
        /// </summary>
        protected void WaitForInitializationComplete()
        {
        }

        protected void ObjectCatchHandler(Exception e)
        {
            CrestronConsole.PrintLine(string.Format("SIMPL+ module error: {0}", e.Message));
        }

        protected void ObjectFinallyHandler()
        {
        }

        protected void ObjectFinallyHandler(SignalEventArgs args)
        {
        }
    }
}
