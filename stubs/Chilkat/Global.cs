// Stands in for Chilkat.Global, the Chilkat library's licence unlock.
// The licence check stays in force: no code unlocks this replacement, so UnlockBundle always refuses.
namespace Chilkat
{
  public class Global
  {
    // 0 = locked; the app requires 2 (unlocked with a purchased code), which is never reached.
    public int UnlockStatus { get; private set; }

    public bool UnlockBundle(string unlockCode)
    {
      UnlockStatus = 0;
      return false;
    }
  }
}
