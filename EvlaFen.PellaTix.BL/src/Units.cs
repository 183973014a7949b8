using EvlaFen.Common.BL.BO;
using EvlaFen.Common.BL.BO.Units;
using System.Linq;

namespace EvlaFen.PellaTix.BL
{
    #region Units

    public class Units
    {
        /// <summary>
        /// Builds a soil-gas concentration unit from the first default mass, time and length
        /// units; First throws if any list has no default.
        /// </summary>
        public static Unit GetDefaultUnit()
        {
            var unit = new Unit();
            unit.IsDefault = true;
            unit.MeasurementType = MeasurementTypes.SoilGasConcentration;
            unit.MassUnitType = MassUnit.MassUnits.First(u => u.IsDefault);
            unit.TimeUnitType = TimeUnit.TimeUnits.First(u => u.IsDefault);
            unit.LengthUnitType = LengthUnit.LengthUnits.First(u => u.IsDefault);

            return unit;
        }
    }

    #endregion
}
