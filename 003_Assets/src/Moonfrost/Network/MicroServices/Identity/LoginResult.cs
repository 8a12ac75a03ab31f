/*
 * A login outcome holding a success flag and response text. The constructor defaults to failure
 * with empty text.
 */
namespace Moonfrost.Network.MicroServices.Identity
{
    public struct LoginResult
    {
        public bool status;
        public string responce;

        public LoginResult(bool status = false)
        {
            this.status = status;
            this.responce = "";
        }
    }
}
