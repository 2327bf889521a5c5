/*
 * Connects a control program's signals to a thermostat driver object. Changes on the cool
 * setpoint, heat setpoint and mode inputs go to the driver's SimplThermostat, and the string it
 * returns for each is written to SENDCOMMAND. Text arriving on STATEUPDATE is handed to the driver
 * unchanged. When the driver raises OnUpdateUi, the handler copies online state, units, humidity,
 * temperature, both hold temperatures and the mode text onto feedback outputs. The driver is
 * created in LogosSimplSharpInitialize and the signals are built and wired in
 * LogosSplusInitialize; FunctionMain then initializes the driver with the NAME parameter and
 * subscribes to its updates.
 */
namespace UserModule_NESTTHERMOSTAT
{
    using System; using System.Collections.Generic; using System.Collections;
    using System.Data; using System.Linq; using System.Text;
    using System.Text.RegularExpressions; using System.Threading; using Crestron;
    using Crestron.Logos.SplusLibrary; using Crestron.Logos.SplusObjects;
    using Crestron.SimplSharp;
        /// <summary>
        /// The fields at the end hold this instance's signal objects, and each const value is the
        /// index under which one signal is registered in the list for its kind.
        /// </summary>
        public class UserModuleClass_NESTTHERMOSTAT : SplusObject
        {
            /// <summary>
            /// Persistent-storage structure with no fields, so this module keeps nothing in NVRAM;
            /// LogosSplusInitialize still creates it, populates it and assigns it to NVRAM.
            /// </summary>
            [SplusStructAttribute(-1, true, false)]
            public class SplusNVRAM : SplusStructureBase
            {
                public SplusNVRAM( SplusObject __caller__ ) : base( __caller__ ) {}
                
            }
            
            /// <summary>
            /// Static, so one lock is shared by every instance of this class; FunctionMain holds it
            /// only while adding its handler to OnUpdateUi.
            /// </summary>
            static CCriticalSection g_criticalSection = new CCriticalSection();
            
            /// <summary>
            /// Wraps CEvent so that results come back as 1 or 0 instead of bool; Wait returns 1 if
            /// the event is signalled within timeOutInMs.
            /// </summary>
            public class __CEvent__ : CEvent
            {
                public __CEvent__() : base() {}
                public void Close() { base.Close(); }
                public new int Reset() { return (base.Reset() == true) ? 1 : 0; }
                public new int Set() { return (base.Set() == true) ? 1 : 0; }
                public int Wait( int timeOutInMs ){ return (base.Wait( timeOutInMs ) == true) ? 1 : 0; }
            }
            /// <summary>
            /// Same 1 or 0 convention for a mutex: WaitForMutex returns 1 when the base wait
            /// succeeds.
            /// </summary>
            public class __CMutex__ : CMutex
            {
                public __CMutex__() : base() {}
                public void Close() { base.Close(); }
                public void ReleaseMutex() { base.ReleaseMutex(); }
                public int WaitForMutex() { return base.WaitForMutex() == true ? 1 : 0; }
            }
            
            /// <summary>
            /// Returns 1 for null and 0 otherwise; for example, IsNull(API) is 1 before
            /// LogosSimplSharpInitialize has assigned the field.
            /// </summary>
            public int IsNull( object obj )
            {
                return ( (obj == null) ? 1 : 0 ) ;
            }
            
            /// <summary>
            /// Runs each time the driver raises OnUpdateUi. The sender is cast back to
            /// SimplThermostat into a local named API, which hides the field. There is no catch
            /// here, so if one write throws, the outputs after it keep their old values and the
            /// exception reaches the raising code once ObjectFinallyHandler has run.
            /// </summary>
            public void ONUPDATEUIHANDLER ( object __sender__, Braretia.Driver.Nest.Simpl.UpdateUiEventArgs ARGS )  { 
                 Braretia.Driver.Nest.Simpl.SimplThermostat 
                    API  = (Braretia.Driver.Nest.Simpl.SimplThermostat) __sender__;
                
                SplusExecutionContext __context__ = SplusSimplSharpDelegateThreadStartCode();
                try
                { 
                    __context__.SourceCodeLine = 29;
                    // Each value is cast to ushort before it is written; the two digital outputs
                    // are set through the same cast.
                    ISONLINEFB . Value = (ushort) ( ARGS.IsOnline ) ; 
                    __context__.SourceCodeLine = 30;
                    ISCELSIUSFB . Value = (ushort) ( ARGS.IsCelsius ) ; 
                    __context__.SourceCodeLine = 31;
                    HUMIDITYFB  .Value = (ushort) ( ARGS.Humidity ) ; 
                    __context__.SourceCodeLine = 32;
                    TEMPERATUREFB  .Value = (ushort) ( ARGS.Temperature ) ; 
                    __context__.SourceCodeLine = 33;
                    COOLHOLDTEMPFB  .Value = (ushort) ( ARGS.CoolHoldTemp ) ; 
                    __context__.SourceCodeLine = 34;
                    HEATHOLDTEMPFB  .Value = (ushort) ( ARGS.HeatHoldTemp ) ; 
                    __context__.SourceCodeLine = 35;
                    // Mode feedback is text and is passed to the string output as received.
                    HVACMODEFB  .UpdateValue ( ARGS . HvacMode  ) ; 
                    
                    
                }
                finally { ObjectFinallyHandler( ); }
            }
            
            /// <summary>
            /// Fires when the cool setpoint input changes. The current ushort value is read from
            /// the input itself rather than from the event args. The driver turns it into a command
            /// string, and that string is driven out on SENDCOMMAND.
            /// </summary>
            private object SETCOOLSETPOINT_OnChange_0 ( Object __EventInfo__ )
            
                { 
                Crestron.Logos.SplusObjects.SignalEventArgs __SignalEventArg__ = (Crestron.Logos.SplusObjects.SignalEventArgs)__EventInfo__;
                SplusExecutionContext __context__ = SplusThreadStartCode(__SignalEventArg__);
                try
                {
                    __context__.SourceCodeLine = 40;
                    SENDCOMMAND  .UpdateValue ( API . SetCoolSetpoint ( SETCOOLSETPOINT  .UshortValue )  ) ; 
                    
                    
                }
                catch(Exception e) { ObjectCatchHandler(e); }
                finally { ObjectFinallyHandler( __SignalEventArg__ ); }
                return this;
                
            }
            
        
        /// <summary>
        /// Same pattern for the heat setpoint. Both setpoints and the mode share the one
        /// SENDCOMMAND output, so each new command replaces the previous value there.
        /// </summary>
        private object SETHEATSETPOINT_OnChange_1 ( Object __EventInfo__ )
        
            { 
            Crestron.Logos.SplusObjects.SignalEventArgs __SignalEventArg__ = (Crestron.Logos.SplusObjects.SignalEventArgs)__EventInfo__;
            SplusExecutionContext __context__ = SplusThreadStartCode(__SignalEventArg__);
            try
            {
                __context__.SourceCodeLine = 45;
                SENDCOMMAND  .UpdateValue ( API . SetHeatSetpoint ( SETHEATSETPOINT  .UshortValue )  ) ; 
                
                
            }
            catch(Exception e) { ObjectCatchHandler(e); }
            finally { ObjectFinallyHandler( __SignalEventArg__ ); }
            return this;
            
        }
        
    
    /// <summary>
    /// The mode is sent as a number and converted inside SetHvacMode, while mode feedback returns
    /// as text on HVACMODEFB.
    /// </summary>
    private object SETHVACMODE_OnChange_2 ( Object __EventInfo__ )
    
        { 
        Crestron.Logos.SplusObjects.SignalEventArgs __SignalEventArg__ = (Crestron.Logos.SplusObjects.SignalEventArgs)__EventInfo__;
        SplusExecutionContext __context__ = SplusThreadStartCode(__SignalEventArg__);
        try
        {
            __context__.SourceCodeLine = 50;
            SENDCOMMAND  .UpdateValue ( API . SetHvacMode ( SETHVACMODE  .UshortValue )  ) ; 
            
            
        }
        catch(Exception e) { ObjectCatchHandler(e); }
        finally { ObjectFinallyHandler( __SignalEventArg__ ); }
        return this;
        
    }
    
    
    /// <summary>
    /// Passes the text on STATEUPDATE to the driver. That input is created with a 255-character
    /// buffer in LogosSplusInitialize.
    /// </summary>
    private object STATEUPDATE_OnChange_3 ( Object __EventInfo__ )
    
        { 
        Crestron.Logos.SplusObjects.SignalEventArgs __SignalEventArg__ = (Crestron.Logos.SplusObjects.SignalEventArgs)__EventInfo__;
        SplusExecutionContext __context__ = SplusThreadStartCode(__SignalEventArg__);
        try
        {
            __context__.SourceCodeLine = 55;
            API . OnSendUpdate ( STATEUPDATE.ToString() ) ; 
            
            
        }
        catch(Exception e) { ObjectCatchHandler(e); }
        finally { ObjectFinallyHandler( __SignalEventArg__ ); }
        return this;
        
    }
    
    
    /// <summary>
    /// Startup entry point. It waits for signal initialization and then calls Init with NAME before
    /// subscribing, so any OnUpdateUi raised during Init reaches no handler of this module.
    /// Exceptions go to ObjectCatchHandler, and the object passed in is returned.
    /// </summary>
    public override object FunctionMain (  object __obj__ )
        { 
        try
        {
            SplusExecutionContext __context__ = SplusFunctionMainStartCode();
            __context__.SourceCodeLine = 60;
            WaitForInitializationComplete ( ) ; 
            __context__.SourceCodeLine = 61;
            API . Init ( NAME.ToString() ) ; 
            __context__.SourceCodeLine = 62;
            
                // The handler is added under the shared static lock, so instances starting at the
                // same time subscribe one at a time.
                try { g_criticalSection.Enter(); 
                API . OnUpdateUi  += new Braretia.Driver.Nest.Simpl.UpdateUiEventHadler( ONUPDATEUIHANDLER ); }
                    finally { g_criticalSection.Leave(); }
            
            
        }
        catch(Exception e) { ObjectCatchHandler(e); }
        finally { ObjectFinallyHandler( ); }
        return __obj__;
        }
        
        
        /// <summary>
        /// Builds each signal and registers it in the list for its kind under its index constant.
        /// Change handlers are attached only after every signal exists.
        /// </summary>
        public override void LogosSplusInitialize()
        {
            _SplusNVRAM = new SplusNVRAM( this );
            
            ISONLINEFB  = new Crestron.Logos.SplusObjects.DigitalOutput( ISONLINEFB__DigitalOutput__, this );
            m_DigitalOutputList.Add( ISONLINEFB__DigitalOutput__, ISONLINEFB );
            
            ISCELSIUSFB  = new Crestron.Logos.SplusObjects.DigitalOutput( ISCELSIUSFB__DigitalOutput__, this );
            m_DigitalOutputList.Add( ISCELSIUSFB__DigitalOutput__, ISCELSIUSFB );
            
            SETCOOLSETPOINT = new Crestron.Logos.SplusObjects.AnalogInput( SETCOOLSETPOINT__AnalogSerialInput__, this );
            m_AnalogInputList.Add( SETCOOLSETPOINT__AnalogSerialInput__, SETCOOLSETPOINT );
            
            SETHEATSETPOINT = new Crestron.Logos.SplusObjects.AnalogInput( SETHEATSETPOINT__AnalogSerialInput__, this );
            m_AnalogInputList.Add( SETHEATSETPOINT__AnalogSerialInput__, SETHEATSETPOINT );
            
            SETHVACMODE = new Crestron.Logos.SplusObjects.AnalogInput( SETHVACMODE__AnalogSerialInput__, this );
            m_AnalogInputList.Add( SETHVACMODE__AnalogSerialInput__, SETHVACMODE );
            
            TEMPERATUREFB = new Crestron.Logos.SplusObjects.AnalogOutput( TEMPERATUREFB__AnalogSerialOutput__, this );
            m_AnalogOutputList.Add( TEMPERATUREFB__AnalogSerialOutput__, TEMPERATUREFB );
            
            COOLHOLDTEMPFB = new Crestron.Logos.SplusObjects.AnalogOutput( COOLHOLDTEMPFB__AnalogSerialOutput__, this );
            m_AnalogOutputList.Add( COOLHOLDTEMPFB__AnalogSerialOutput__, COOLHOLDTEMPFB );
            
            HEATHOLDTEMPFB = new Crestron.Logos.SplusObjects.AnalogOutput( HEATHOLDTEMPFB__AnalogSerialOutput__, this );
            m_AnalogOutputList.Add( HEATHOLDTEMPFB__AnalogSerialOutput__, HEATHOLDTEMPFB );
            
            HUMIDITYFB = new Crestron.Logos.SplusObjects.AnalogOutput( HUMIDITYFB__AnalogSerialOutput__, this );
            m_AnalogOutputList.Add( HUMIDITYFB__AnalogSerialOutput__, HUMIDITYFB );
            
            // The second argument sizes this input's buffer at 255 characters.
            STATEUPDATE = new Crestron.Logos.SplusObjects.StringInput( STATEUPDATE__AnalogSerialInput__, 255, this );
            m_StringInputList.Add( STATEUPDATE__AnalogSerialInput__, STATEUPDATE );
            
            HVACMODEFB = new Crestron.Logos.SplusObjects.StringOutput( HVACMODEFB__AnalogSerialOutput__, this );
            m_StringOutputList.Add( HVACMODEFB__AnalogSerialOutput__, HVACMODEFB );
            
            SENDCOMMAND = new Crestron.Logos.SplusObjects.StringOutput( SENDCOMMAND__AnalogSerialOutput__, this );
            m_StringOutputList.Add( SENDCOMMAND__AnalogSerialOutput__, SENDCOMMAND );
            
            NAME = new Crestron.Logos.SplusObjects.StringParameter( NAME__Parameter__, this );
            m_ParameterList.Add( NAME__Parameter__, NAME );
            
            
            // Only the four inputs get change handlers; outputs and the NAME parameter need none.
            SETCOOLSETPOINT.OnAnalogChange.Add( new InputChangeHandlerWrapper( SETCOOLSETPOINT_OnChange_0, false ) );
            SETHEATSETPOINT.OnAnalogChange.Add( new InputChangeHandlerWrapper( SETHEATSETPOINT_OnChange_1, false ) );
            SETHVACMODE.OnAnalogChange.Add( new InputChangeHandlerWrapper( SETHVACMODE_OnChange_2, false ) );
            STATEUPDATE.OnSerialChange.Add( new InputChangeHandlerWrapper( STATEUPDATE_OnChange_3, false ) );
            
            _SplusNVRAM.PopulateCustomAttributeList( true );
            
            NVRAM = _SplusNVRAM;
            
        }
        
        /// <summary>
        /// Handlers and FunctionMain all call through API, so the driver object must exist before
        /// they run.
        /// </summary>
        public override void LogosSimplSharpInitialize()
        {
            
            API = new Braretia.Driver.Nest.Simpl.SimplThermostat( );
        }
        
        public UserModuleClass_NESTTHERMOSTAT ( string InstanceName, string ReferenceID, Crestron.Logos.SplusObjects.CrestronStringEncoding nEncodingType ) : base( InstanceName, ReferenceID, nEncodingType ) {}
        
        
        /// <summary>
        /// Analog and serial inputs share one index range, 0 to 3, which is why STATEUPDATE is 3
        /// after the three analog inputs. Digital outputs count 0 to 1 on their own, and analog and
        /// serial outputs share 0 to 5.
        /// </summary>
        const uint SETCOOLSETPOINT__AnalogSerialInput__ = 0;
        const uint SETHEATSETPOINT__AnalogSerialInput__ = 1;
        const uint SETHVACMODE__AnalogSerialInput__ = 2;
        const uint STATEUPDATE__AnalogSerialInput__ = 3;
        const uint ISONLINEFB__DigitalOutput__ = 0;
        const uint ISCELSIUSFB__DigitalOutput__ = 1;
        const uint TEMPERATUREFB__AnalogSerialOutput__ = 0;
        const uint COOLHOLDTEMPFB__AnalogSerialOutput__ = 1;
        const uint HEATHOLDTEMPFB__AnalogSerialOutput__ = 2;
        const uint HUMIDITYFB__AnalogSerialOutput__ = 3;
        const uint HVACMODEFB__AnalogSerialOutput__ = 4;
        const uint SENDCOMMAND__AnalogSerialOutput__ = 5;
        /// <summary>
        /// Read once in FunctionMain and passed to Init as text.
        /// </summary>
        const uint NAME__Parameter__ = 10;
        
        /// <summary>
        /// Driver instance used by every handler; it is assigned only in LogosSimplSharpInitialize.
        /// </summary>
        Braretia.Driver.Nest.Simpl.SimplThermostat API;
        
        private UserModuleClass_NESTTHERMOSTAT.SplusNVRAM _SplusNVRAM = null;
        
        private Crestron.Logos.SplusObjects.AnalogInput SETCOOLSETPOINT;
        private Crestron.Logos.SplusObjects.AnalogInput SETHEATSETPOINT;
        private Crestron.Logos.SplusObjects.AnalogInput SETHVACMODE;
        private Crestron.Logos.SplusObjects.StringInput STATEUPDATE;
        private Crestron.Logos.SplusObjects.DigitalOutput ISONLINEFB;
        private Crestron.Logos.SplusObjects.DigitalOutput ISCELSIUSFB;
        private Crestron.Logos.SplusObjects.AnalogOutput TEMPERATUREFB;
        private Crestron.Logos.SplusObjects.AnalogOutput COOLHOLDTEMPFB;
        private Crestron.Logos.SplusObjects.AnalogOutput HEATHOLDTEMPFB;
        private Crestron.Logos.SplusObjects.AnalogOutput HUMIDITYFB;
        private Crestron.Logos.SplusObjects.StringOutput HVACMODEFB;
        private Crestron.Logos.SplusObjects.StringOutput SENDCOMMAND;
        private Crestron.Logos.SplusObjects.StringParameter NAME;
        
    }
    
}
