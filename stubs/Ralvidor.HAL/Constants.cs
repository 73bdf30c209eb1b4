// Stand-in for the Ralvidor SDK's HAL constants (Ralvidor.HAL.Constants): the callers
// import it but use nothing in it, so it holds one internal marker type, as a namespace needs one.
namespace Ralvidor.HAL.Constants { internal static class NamespaceMarker { } }
