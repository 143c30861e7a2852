namespace Kuchibi
{
    /**
     * Game phases.
     */
    public enum Phase { START, MAIN_MENU, SELECT_GAME_MODE, SELECT_DIFFICULTY, PLAY, REPLAY };
}
