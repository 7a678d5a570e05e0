/*
 * Lays out a templated sensor panel whose text, LED fill and power meter are bound to a state
 * object chosen by sensor name. States sit in a static per-kind cache, so every panel given the
 * same name shows the same state instance. The binding happens in Init, which both OnApplyTemplate
 * and the SensorName setter call. Init does nothing until the template is applied and a state is
 * set, so whichever of the two comes last does the work.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Shapes;

namespace PVA.Controls
{
    internal static class WirelessSensorPanelStates
    {
        /// <summary>
        /// Cache keyed by sensor kind; an entry is created on its first request and is never
        /// removed.
        /// </summary>
        private static System.Collections.Generic.Dictionary<WirelessSensorPanelState.SensorKind, WirelessSensorPanelState> states =
            new System.Collections.Generic.Dictionary<WirelessSensorPanelState.SensorKind, WirelessSensorPanelState>();

        public static WirelessSensorPanelState GetState(WirelessSensorPanelState.SensorKind kind)
        {
            if (!states.ContainsKey(kind))
            {
                states[kind] = new WirelessSensorPanelState(kind);
            }
            return states[kind];
        }
    }

    public class WirelessSensorPanel : Control
    {
        WirelessSensorPanelState _state;
        TextBlock               _tbParameter;
        Ellipse                 _shapeLed;
        PowerMeterBarsCanvas    _powerMeter;
        TextBlock               _tbSensorData;
        TextBlock               _tbSensorUnits;
        TextBlock               _tbSignalLevel;

        bool                    _templateDone = false;

        static WirelessSensorPanel()
        {
            // Points the default style key at this type, so a theme style keyed by
            // WirelessSensorPanel supplies the template that holds the PART_ elements.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(WirelessSensorPanel), 
                                                    new FrameworkPropertyMetadata(typeof(WirelessSensorPanel)));
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // Each part is looked up by name and cast with as, so a missing or wrongly typed part
            // leaves its field null, and Init then skips that part.
            _tbParameter   = GetTemplateChild("PART_Parameter")  as TextBlock;
            _shapeLed      = GetTemplateChild("PART_Led")        as Ellipse;
            _powerMeter    = GetTemplateChild("PART_PowerMeter") as PowerMeterBarsCanvas;
            _tbSensorData  = GetTemplateChild("PART_SensorData") as TextBlock;
            _tbSensorUnits = GetTemplateChild("PART_SensorUnits")as TextBlock;
            _tbSignalLevel = GetTemplateChild("PART_SignalLevel")as TextBlock;
            
            _templateDone  = true;
            Init();
        }

        public string SensorName
        {
            set
            {
                // Enum.Parse here is case-sensitive and throws for a name that is not a SensorKind
                // member, so the assigned name must match a member exactly.
                var kind = (WirelessSensorPanelState.SensorKind) Enum.Parse(typeof(WirelessSensorPanelState.SensorKind), value);
                _state = WirelessSensorPanelStates.GetState(kind);
                Init();
            }
        }

        private void Init()
        {
            if (!_templateDone || _state == null)
            {
                return;
            }

            if (_tbParameter != null && _state != null)
            {
                // The parameter name is copied once rather than bound, so it does not follow later
                // changes on the state.
                _tbParameter.Text = _state.ParameterName;
            }
            if (_tbSensorData != null)
            {
                // One-way bindings with the state as their source keep the text, the LED fill and
                // the meter level in step with the state's property changes.
                var binding = new Binding("SensorData") { Source = _state, Mode = BindingMode.OneWay };
                _tbSensorData.SetBinding(TextBlock.TextProperty, binding);
            }
            if (_tbSensorUnits != null)
            {
                var binding = new Binding("SensorUnits") { Source = _state, Mode = BindingMode.OneWay };
                _tbSensorUnits.SetBinding(TextBlock.TextProperty, binding);
            }
            if (_shapeLed != null)
            {
                var binding = new Binding("LedColor") { Source = _state, Mode = BindingMode.OneWay };
                _shapeLed.SetBinding(Shape.FillProperty, binding);
            }
            if (_powerMeter != null)
            {
                var binding = new Binding("SignalLevel") { Source = _state, Mode = BindingMode.OneWay };
                _powerMeter.SetBinding(PowerMeterBarsCanvas.PowerLevelProperty, binding);
            }
        }
    }
}
