/// The parts of a chars-challenge dialog that CharBaseDialog.SetChallenge fills from the challenge.
public enum CharBaseDialogComponent
{
    PLAYER,
    LEADER,
    RUNNERUP,
    PRIZE
}
