using System.Collections.Generic;

/// <summary>
/// Completion of a request to the scores server: success, the decoded reply, and the caller's data.
/// </summary>
public delegate void LeaderboardCallBack(bool success, Dictionary<string, object> data, object userData);
