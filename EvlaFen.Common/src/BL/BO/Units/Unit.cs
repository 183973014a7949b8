/*
 * Builds a fixed catalogue of measurement units from mass, length and time parts, and gives
 * factors for converting to and from the default units mg, m and s. Each part class fills its own
 * static array, marking one entry as default. Unit's static constructor combines these parts: it
 * takes every mass, length and time triple for flux, but only the default length and time for
 * concentration, so concentration units differ by mass alone. Lookups filter this catalogue, and
 * the conversion factors multiply the parts' factors according to the dimension of the
 * measurement.
 */
using System.Linq;
using System.Collections.Generic;

namespace EvlaFen.Common.BL.BO.Units
{
    public class Unit
    {
        /// <summary>
        /// Produces 3 × 2 × 3 = 18 flux units and 3 × 1 × 1 = 3 concentration units, 21 in total.
        /// Reading the part arrays first runs their static constructors, so the arrays are filled
        /// before they are combined.
        /// </summary>
        static Unit()
        {
            var units = new List<Unit>();
            units.Clear();

            // Fill default units

            // Flux
            MassUnit.MassUnits.ToList().ForEach(m =>
                LengthUnit.LengthUnits.ToList().ForEach(l =>
                    TimeUnit.TimeUnits.ToList().ForEach(t =>
                        units.Add(new Unit(m, l, t, MeasurementTypes.Flux)))));


            // Concentration
            MassUnit.MassUnits.ToList().ForEach(m =>
                LengthUnit.LengthUnits.Where(u => u.IsDefault).ToList().ForEach(l =>
                    TimeUnit.TimeUnits.Where(u => u.IsDefault).ToList().ForEach(t =>
                        units.Add(new Unit(m, l, t, MeasurementTypes.SoilGasConcentration)))));

            Units = units.ToArray();
        }

        private static Unit[] Units { get; set; }

        public static Unit[] GetUnits(MeasurementTypes measurementType)
        {
            // Filters on every call and returns a new array, so changes to the returned array do
            // not affect the catalogue.
            return Units.Where(u => u.MeasurementType == measurementType).ToArray();
        }

        /// <summary>
        /// Matches the exact description strings and the measurement type. For example, ("m", "μg",
        /// "s") finds μg/m³. A call such as ("cm", "mg", "s") with the default concentration type
        /// returns null, because concentration units only use m. Flux lookups must pass Flux
        /// explicitly.
        /// </summary>
        public static Unit GetUnit(string lengthUnit, string massUnit, string timeUnit, MeasurementTypes measurementType = MeasurementTypes.SoilGasConcentration)
        {
            return Units.FirstOrDefault(u => u.LengthUnitType.Description == lengthUnit && u.MassUnitType.Description == massUnit && u.TimeUnitType.Description == timeUnit && u.MeasurementType == measurementType);
        }

        public Unit()
        { }

        public Unit(MassUnit massUnit, LengthUnit lengthUnit, TimeUnit timeUnit, MeasurementTypes measurementType)
        {
            MassUnitType = massUnit;
            LengthUnitType = lengthUnit;
            TimeUnitType = timeUnit;
            MeasurementType = measurementType;
        }

        public string Description { get { return GetDescription(MeasurementType); } }

        public string GetDescription(MeasurementTypes measurementType)
        {
            switch (measurementType)
            {
                case MeasurementTypes.SoilGasConcentration:
                    // For example, μg with m gives "μg/m³". The time part does not appear in a
                    // concentration description.
                    return string.Format("{0}/{1}³", MassUnitType.Description, LengthUnitType.Description);
                case MeasurementTypes.Flux:
                    // For example, μg with cm and h gives "μg/cm² h".
                    return string.Format("{0}/{1}² {2}", MassUnitType.Description, LengthUnitType.Description, TimeUnitType.Description);
            }

            // Returns an empty string for a value outside the two measurement types.
            return "";
        }

        public string GetDescription()
        {
            return GetDescription(MeasurementType);
        }
        
        public string GetDescriptionForArea()
        {
            return string.Format("{0}²", LengthUnitType.Description);
        }

        public string GetDescriptionForVolume()
        {
            return string.Format("{0}³", LengthUnitType.Description);
        }

        public string GetDescriptionForSpeed()
        {
            return string.Format("{0}/{1}", LengthUnitType.Description, TimeUnitType.Description);
        }

        public bool IsDefault { get; set; }
        public MeasurementTypes MeasurementType { get; set; }
        public MassUnit MassUnitType { get; set; }
        public LengthUnit LengthUnitType { get; set; }
        public TimeUnit TimeUnitType { get; set; }

        public decimal ConversionFromDefault { get { return GetConversionFromDefault(MeasurementType); } }
        public decimal ConversionToDefault { get { return GetConversionToDefault(MeasurementType); } }

        /// <summary>
        /// Returns how many of this unit equal one default unit (mg/m² s or mg/m³). The numerator
        /// is the mass factor, and the denominator multiplies the length factor by its power times
        /// the time factor. For example, for μg/cm² h: 1000 / (100 × 100 × 1/3600) = 360, and for
        /// μg/m³ the result is 1000.
        /// </summary>
        public decimal GetConversionFromDefault(MeasurementTypes measurementType)
        {
            switch (measurementType)
            {
                case MeasurementTypes.Flux:
                    return MassUnitType.ConversionFromDefault / (LengthUnitType.ConversionFromDefault * LengthUnitType.ConversionFromDefault * TimeUnitType.ConversionFromDefault);
                case MeasurementTypes.SoilGasConcentration:
                    return MassUnitType.ConversionFromDefault / (LengthUnitType.ConversionFromDefault * LengthUnitType.ConversionFromDefault * LengthUnitType.ConversionFromDefault);
            }

            // Any other measurement type gets a neutral factor of 1.
            return 1;
        }

        public decimal GetConversionToDefault(MeasurementTypes measurementType)
        {
            // The reciprocal of the factor above, for example 1/360 for μg/cm² h. Decimal division
            // rounds at about 28 digits, so factors built from 1/60 or 1/3600 are close to the
            // exact value but not exact.
            return 1/GetConversionFromDefault(measurementType);
        }
    }

    /// <summary>
    /// A length factor is the number of this unit in one metre, so cm is 100. The private
    /// constructor keeps the set limited to the two entries built in this class.
    /// </summary>
    public class LengthUnit
    {
        public static LengthUnit[] LengthUnits { get; private set; }

        static LengthUnit()
        {
            var units = new List<LengthUnit>();

            units.Add(new LengthUnit("cm", false, 100));
            units.Add(new LengthUnit("m", true, 1));

            LengthUnits = units.ToArray();
        }

        private LengthUnit(string description, bool isDefault, decimal conversionFromDefault)
        {
            Description = description;
            IsDefault = isDefault;
            ConversionFromDefault = conversionFromDefault;
            // Stored as the reciprocal, so cm converts to metres with 0.01.
            ConversionToDefault = 1 / ConversionFromDefault;
        }

        public string Description { get; private set; }
        public bool IsDefault { get; private set; }
        public decimal ConversionFromDefault { get; private set; }
        public decimal ConversionToDefault { get; private set; }
    }

    public class MassUnit
    {
        public static MassUnit[] MassUnits { get; private set; }
    
        static MassUnit()
        {
            var units = new List<MassUnit>();

            // A mass factor is the number of this unit in one mg: 1 mg equals 1000 μg and
            // 1,000,000 ng.
            units.Add(new MassUnit("mg", true, 1));
            units.Add(new MassUnit("μg", false, 1000));
            units.Add(new MassUnit("ng", false, 1000000));

            MassUnits = units.ToArray();
        }

        private MassUnit(string description, bool isDefault, decimal conversionFromDefault)
        {
            Description = description;
            IsDefault = isDefault;
            ConversionFromDefault = conversionFromDefault;
            ConversionToDefault = 1 / ConversionFromDefault;
        }

        public string Description { get; private set; }
        public bool IsDefault { get; private set; }
        public decimal ConversionFromDefault { get; private set; }
        public decimal ConversionToDefault { get; private set; }
    }

    public class TimeUnit
    {
        public static TimeUnit[] TimeUnits { get; private set; }

        static TimeUnit()
        {
            var units = new List<TimeUnit>();

            units.Add(new TimeUnit("s", true, 1));
            // A time factor is the number of this unit in one second, so it is a fraction for the
            // larger units: 1 s is 1/60 min and 1/3600 h.
            units.Add(new TimeUnit("min", false, 1 / (decimal)60));
            units.Add(new TimeUnit("h", false, 1 / (decimal)3600));

            TimeUnits = units.ToArray();
        }

        private TimeUnit(string description, bool isDefault, decimal conversionFromDefault)
        {
            Description = description;
            IsDefault = isDefault;
            ConversionFromDefault = conversionFromDefault;
            ConversionToDefault = 1 / ConversionFromDefault;
        }

        public string Description { get; private set; }
        public bool IsDefault { get; private set; }
        public decimal ConversionFromDefault { get; private set; }
        public decimal ConversionToDefault { get; private set; }
    }
}
