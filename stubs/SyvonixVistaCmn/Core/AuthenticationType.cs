// Stand-in for the missing SyvonixVistaCmn library.
namespace SyvonixVistaCmn.Core
{
    /// <summary>
    /// How the caller signed in. Names that stand for the same way of signing in share a value, so
    /// that each sign-in reaches its route in XTabAjaxEmbed.ExecuteAction: read-only sessions
    /// (AuthenticityToken), full sessions (ExplicitToken), portfolio link, portfolio token and
    /// portfolio item token.
    /// </summary>
    public enum AuthenticationType
    {
        None = 0,
        AuthenticityToken = 1,
        HostApplication = AuthenticityToken,
        ImplicitToken = AuthenticityToken,
        SyvonixVistaViewerGuest = AuthenticityToken,
        User = AuthenticityToken,
        ExplicitToken = 2,
        SingleSignOn = ExplicitToken,
        SyvonixVistaViewerUser = ExplicitToken,
        Admin = ExplicitToken,
        PortfolioLink = 3,
        PortfolioToken = 4,
        Token = PortfolioToken,
        PortfolioItemToken = 5,
        TokenUrl = PortfolioItemToken
    }
}
