/*
 * Which email a confirmation step concerns: registration or password reset.
 */
namespace Moonfrost.UI.Screens.StartScreen
{
    public enum EmailConfirmationType
    {
        RegistrationEmail,
        ResetPasswordEmail
    }
}
