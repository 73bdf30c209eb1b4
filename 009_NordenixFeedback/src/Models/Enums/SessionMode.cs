/*
 * Only OpenSession makes InitializeSessionFolder use the OpenSessions folder; the other two use
 * NewSessions.
 */
namespace Nordenix.Feedback.Models.Enums
{
    public enum SessionMode
    {
        NewSession = 0,
        OpenSession = 1,
        ProtocolDesigner = 2
    }
}
