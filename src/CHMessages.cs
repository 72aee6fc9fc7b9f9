/// <summary>
/// Request messages for the challenge server, filled by UChallenges before sending; each has plain
/// public fields and a messageType whose default names the requested operation.
/// </summary>
public class CHCreateBeatScoreChallenge {
    public string challengeData;
    public string userID;
    public string userData;
    public string friendID;
    public int score;
    public string messageType = "createBeatScoreChallenge";
}

public class CHGetUserChallenges {
    public string userID;
    public string messageType = "getUserChallenges";
}

public class CHCancelChallenge {
    public string userID;
    public int challengeID;
    public string messageType = "cancelChallenge";
}

public class CHSetChallengeScore {
    public string userID;
    public string userData;
    public int challengeID;
    public int score;
    public string messageType = "setChallengeScore";
}
