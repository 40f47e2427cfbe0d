namespace Eltador.Versioning.Dto
{
    /// <summary>
    /// The names the update window binds to, over the fields the service sends.
    /// </summary>
    public partial class UpdateDataResponse
    {
        [Newtonsoft.Json.JsonIgnore]
        public ReleaseKind ReleaseKind => Kind;

        [Newtonsoft.Json.JsonIgnore]
        public string[]? ReleaseNotes => Notifications;
    }
}
