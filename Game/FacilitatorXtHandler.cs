/// <summary>
/// Static senders for reporting players, flagged words, idle kicks, time and language requests,
/// busy status, debug logs and a socket connection check, each packing its arguments into strings
/// for NetworkManager.MakeRequest. Enums such as ReportPlayerRule, LanguageId and BusyStatus go out
/// as their integer values. The nested DisciplineObject only groups an action, a duration and a
/// message def id.
/// </summary>
public static class FacilitatorXtHandler
{
  public static bool SocketConnectionCheckPassed = false;

  public static void ReportPlayer(string inUserName, ReportPlayerRule inRule)
  {
    NetworkManager.MakeRequest("fr", new string[2]
    {
      inUserName,
      ((int) inRule).ToString()
    }, true, false, true);
  }

  public static void SaidSuperNaughtyWord(string word)
  {
    NetworkManager.MakeRequest("fsnw", new string[2]
    {
      word,
      0.ToString()
    }, true, false, true);
  }

  public static void SendKickForBeingIdle()
  {
    NetworkManager.MakeRequest("ft", new string[0], true, false, true);
  }

  public static void RequestJamaaTime()
  {
    NetworkManager.MakeRequest("fjt", new string[0], true, false, true);
  }

  public static void RequestChangeLanguage(LanguageId inLanguageId)
  {
    NetworkManager.MakeRequest("fl", new string[1]
    {
      ((int) inLanguageId).ToString()
    }, true, false, true);
  }

  public static void RequestSocketConnectionCheck()
  {
    // The flag is reset before the check is sent, so a true left over from an earlier check cannot
    // carry over.
    FacilitatorXtHandler.SocketConnectionCheckPassed = false;
    NetworkManager.MakeRequest("fcc", new string[0], true, false, true);
  }

  public static void SetBusyStatus(BusyStatus status)
  {
    NetworkManager.MakeRequest("fsb", new string[1]
    {
      ((int) status).ToString()
    }, true, false, true);
  }

  public static void ClearBusyStatus()
  {
    // Clearing sends 0, the same value SetBusyStatus would send for a status whose integer value
    // is 0.
    NetworkManager.MakeRequest("fsb", new string[1]
    {
      0.ToString()
    }, true, false, true);
  }

  public static void RequestDebugLog(string log)
  {
    NetworkManager.MakeRequest("fdl", new string[1]{ log }, true, false, true);
  }

  public class DisciplineObject
  {
    public DisciplineAction action;
    public int duration;
    public string msgDefID;
  }
}
