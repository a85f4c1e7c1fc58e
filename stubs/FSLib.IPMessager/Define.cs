// Stand-in for FSLib.IPMessager's Define.Consts: the command codes the programs of this suite send to each other.
namespace FSLib.IPMessager.Define
{
    public static class Consts
    {
        public enum Commands
        {
            // presence, used by IPMClient.Online/OffLine
            BR_ENTRY = 1, BR_EXIT = 2, ANSENTRY = 3,
            // messages and file commands
            SENDMSG = 0x20, DELMSG = 0x21, GETDIRFILES = 0x22
        }

        /// <summary>Options bit set when a SENDMSG carries a file offer.</summary>
        internal const ulong FileAttach = 0x00200000;
    }
}
