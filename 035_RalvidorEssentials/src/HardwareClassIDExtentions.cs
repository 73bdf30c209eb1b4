/*
 * Tests hardware class bits: the low byte marks an emitter and the low four bits a master, so
 * every master is also an emitter.
 */
namespace Ralvidor.Essentials
{
    public static class HardwareClassIDExtentions  
    {
        public static bool IsEmitter(this HardwareClassID ClassID) { return ((int)ClassID & 0xFF) > 0; }
        public static bool IsMaster(this HardwareClassID ClassID) { return ((int)ClassID & 0x0F) > 0; }
        public static bool IsStimulator(this HardwareClassID ClassID) { return ((int)ClassID & 0x10000000) > 0; }
    }

}
