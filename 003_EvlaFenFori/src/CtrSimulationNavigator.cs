using EvlaFen.UI.Controls;

namespace EvlaFen.Fori
{
    public class CtrSimulationNavigator : CtrNavigator
    {
        public void LoadPage() { }
        public void NewSimulation() { }
        public bool LoadProject(string fileName) { return false; }
        public bool SaveProject(string fileName) { return false; }
        public bool IsSimulationRunning() { return false; }
    }
}
