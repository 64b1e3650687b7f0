/*
 * Parameterless callback types raised when the servers start, stop or fail.
 */
namespace VMRHub.CustomTools
{
    class ServerEvents
    {

        public delegate void ServerStartedDelegate();

        public delegate void ServerStoppedDelegate();

        public delegate void ServerErrorDelegate();
    }
}
