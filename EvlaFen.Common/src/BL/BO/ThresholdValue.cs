/*
 * Holds a threshold value for a chemical at one location and environment, with the chemical
 * identified by name, CAS and a Chemical reference. Clone copies the scalar fields but keeps the
 * same Chemical instance, so the clone and the original share that object.
 */
namespace EvlaFen.Common.BL.BO
{
    public class ThresholdValue
    {
        public string ChemicalName { get; set; }
        public string CAS { get; set; }
        public LocationTypes Location { get; set; }
        public EnvironmentTypes Environment { get; set; }
        public decimal Value { get; set; }
        public Chemical Chemical { get; set; }

        public ThresholdValue Clone()
        {
            var clone = new ThresholdValue();

            clone.ChemicalName = ChemicalName;
            clone.CAS = CAS;
            clone.Location = Location;
            clone.Environment = Environment;
            clone.Value = Value;
            clone.Chemical = this.Chemical;

            return clone;
        }
    }
}
