// Stand-in for khoj, the licensing library, which is not here. It always refuses: no name, key,
// sku, setting or date lets the trial check pass.
namespace khoj
{
    public class rab
    {
        public rab(string name, string key, uint sku)
        {
        }

        public bool hit(int trialDays)
        {
            return false;
        }
    }
}
