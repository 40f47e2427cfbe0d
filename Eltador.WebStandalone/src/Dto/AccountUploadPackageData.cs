/*
 * Body that FinishUploadAsync posts on the account client to complete an upload.
 */
namespace Eltador.WebStandalone.Dto
{
    public class AccountUploadPackageData
    {
        public string ProjectName { get; set; }

        public string EltadorVersion { get; set; }

        public string Title { get; set; }
    }
}
