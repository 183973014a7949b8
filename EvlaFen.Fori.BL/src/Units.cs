/*
 * Builds a new default flux Unit whose mass, time and length types are the entries each catalogue
 * flags as default.
 */
using EvlaFen.Common.BL.BO;
using EvlaFen.Common.BL.BO.Units;
using System.Linq;

namespace EvlaFen.Fori.BL
{
    public class Units
    {
        public static Unit GetDefaultUnit()
        {
            Unit unit = new Unit();
            unit.IsDefault = true;
            unit.MeasurementType = MeasurementTypes.Flux;
            // First throws if no entry is flagged default; if several are flagged, the earliest
            // one wins.
            unit.MassUnitType = MassUnit.MassUnits.First(u => u.IsDefault);
            unit.TimeUnitType = TimeUnit.TimeUnits.First(u => u.IsDefault);
            unit.LengthUnitType = LengthUnit.LengthUnits.First(u => u.IsDefault);

            return unit;
        }
    }
}
