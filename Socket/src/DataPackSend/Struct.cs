/*
 * Request payload shapes for membership time, registration and password recovery; under Newtonsoft
 * defaults, each field name becomes its JSON key.
 */
namespace Socket.DataPackSend
{
    /// <summary>
    /// Distinct from the receive-side Membertime with the same name in Socket.DataPackRecive.
    /// </summary>
    internal class Membertime
    {
        public string username;
    }

    internal class Register
    {
        public string username;
        public string password;
        public string repassword;
        public string qq;
        public string code;
        public string soft_id;
    }

    internal class RetrieveThePassword
    {
        public string username;
        public string qq;
        public string password;
        public string repassword;
        public string soft_id;
    }
}
