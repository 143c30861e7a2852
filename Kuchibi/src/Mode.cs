namespace Kuchibi
{
    /**
     * Different game modes.
     */
    public enum Mode { MARATHON, TIMER, SURVIVAL, SCRAMBLE };
}
