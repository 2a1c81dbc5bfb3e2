/*
 * Immutable row data for one temperature sensor slot: its index, its sensor (which may be null)
 * and a localized title.
 */
using System;
using Cyrivia.Models;
using Cyrivia.Properties;

namespace Cyrivia.ViewModels
{
    public class SensorItem
    {
        public string TypeTitle { get; }
        public int Index { get; }
        public TemperatureSensor Sensor { get; }
        public int SelectedIndex { get; }

        /// <summary>
        /// The short constructor sets SelectedIndex to -1.
        /// </summary>
        public SensorItem(int index, TemperatureSensor sensor) : this(index, sensor, -1) { }

        public SensorItem(int index, TemperatureSensor sensor, int selectedIndex)
        {
            Index = index;
            // Index 0 is labeled A and any other index B, inserted into the SensorLabelFormat
            // resource.
            TypeTitle = String.Format(Resources.SensorLabelFormat, (index == 0) ? "A" : "B");
            Sensor = sensor;
            SelectedIndex = selectedIndex;
        }
    }
}
