/*
 * The kinds of challenge: beat a fixed score or time, beat the player's own best score or time,
 * or rescue a number of people.
 */
public enum ChallengeType
{
    BeatScore,
    BeatTime,
    BeatOwnScore,
    BeatOwnTime,
    RescureHuman
}
