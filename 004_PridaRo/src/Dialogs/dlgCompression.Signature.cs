using Microsoft.UI;
using Microsoft.UI.Dispatching;
using Microsoft.UI.Text;
using Microsoft.UI.Windowing;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Controls.Primitives;
using Microsoft.UI.Xaml.Data;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Media.Animation;
using Microsoft.UI.Xaml.Navigation;
using Microsoft.Windows.Storage.Pickers;
using System;
using System.IO;
using System.Runtime.InteropServices.Marshalling;
using System.Security.Cryptography;
using System.Threading.Tasks;
using Vanara.PInvoke;
using Windows.ApplicationModel.Contacts;
using Windows.Foundation;
using Windows.Foundation.Collections;
using Windows.Storage;
using Windows.Storage.FileProperties;
using Windows.Storage.Pickers;
using Windows.Storage.Streams;
using Windows.System;
using Windows.UI.Core;
using Windows.UI.Popups;
using WinRT;
using WinUIEx;
using PridaRo.Dialogs;
using PridaRo.Utils;
using PridaRo.Code;
using static PridaRo.Dialogs.dlgCompression;
using static PridaRo.Utils.FileUtils;
using FileAttributes = System.IO.FileAttributes;

namespace PridaRo.Dialogs
{
    public sealed partial class dlgCompression
    {
        /// <summary>
        /// Writes zgsign.json into the session folder, or the temp session folder when Session is
        /// null, and returns it. The fixed name with ReplaceExisting means each call overwrites the
        /// previous signature.
        /// </summary>
        private async Task<StorageFile> CreateSignAsync()
        {
            // Create file per ZgSign
            var folder = await StorageFolder.GetFolderFromPathAsync(Session ?? GetZGTempSessionFolder());
            var file = await folder.CreateFileAsync("zgsign.json", CreationCollisionOption.ReplaceExisting);

            // The picture picked in the tab (user.png), else the profile or system picture (userpic.png), as the Options export takes it
            string base64Image = await UserUtils.UserPicToBase64String(UserPicModified ? "user.png" : "userpic.png");

            // Local clock time, not UTC, so the stored value carries no time zone information.
            DateTime OraDataRife = DateTime.Now;
            // Stored as ticks: 100 ns units since 0001-01-01, so one second adds 10,000,000.
            long DataOraDelega = OraDataRife.Ticks;

            // Field text is read after the image conversion await, so edits made while it runs are
            // included.
            string lName = signName.Text;
            string lLastName = signLastName.Text;
            string lEmail = signEmail.Text;
            string lWeb = signWeb.Text;
            string lMessage = signMessage.Text;

            // Create ZgSign with the base64 image
            var params1 = new ZgSignParams
            {
                Name = lName,
                LastName = lLastName,
                Email = lEmail,
                Web = lWeb,
                DateAndTime = DataOraDelega,
                Message = lMessage,
                UserPic = base64Image
            };

            await ZgSign.CreateSignJson(params1, file);
            return file;
        }

        /// <summary>
        /// Builds the contact card from saved profile preferences, not from the dialog fields (the
        /// picture is the signature tab's, as for zgsign.json), and writes vCard.vcf into the same
        /// session folder as the signature.
        /// </summary>
        private async Task<StorageFile> CreateVcardStorageFileAsync()
        {
            // The picture's bytes, as for zgsign.json
            string base64Image = await UserUtils.UserPicToBase64String(UserPicModified ? "user.png" : "userpic.png");

            // Create ZgSign with the base64 image
            var vCard = new PridaRo.Utils.VCard();
            // Each setter returns the card, so the calls chain.
            vCard.SetImage(base64Image)
                 .SetName(prefs.UserProfileFirstName)
                 .SetLastName(prefs.UserProfileLastName)
                 .SetCompany(prefs.UserProfileCompany)
                 .SetTitle(prefs.UserProfileTitle)
                 .SetAddress(prefs.UserProfileAddress)
                 .SetCity(prefs.UserProfileCity)
                 .SetZipCode(prefs.UserProfileZipCode)
                 .SetState(prefs.UserProfileState)
                 .SetCountry(prefs.UserProfileCountry)
                 .SetCellphone(prefs.UserProfileMobilePhone)
                 .SetTelephone(prefs.UserProfileTelePhone)
                 .SetFax(prefs.UserProfileFax);

            // Create file per vCard
            var folder = await StorageFolder.GetFolderFromPathAsync(Session ?? GetZGTempSessionFolder());
            // ReplaceExisting keeps a single vCard.vcf per session folder; a second call
            // overwrites the first.
            var file = await folder.CreateFileAsync("vCard.vcf", CreationCollisionOption.ReplaceExisting);

            StorageFile vCardFile = file;

            string vCardContent = vCard.GetVCardContent();

            // WriteTextAsync replaces the whole file content with the generated card text.
            await FileIO.WriteTextAsync(vCardFile, vCardContent);

            return file;
        }
    }
}
