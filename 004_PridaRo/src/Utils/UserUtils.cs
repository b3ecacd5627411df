/*
 * Reads the signed-in Windows user's picture and name properties, can cache the picture as a PNG
 * in the application data folder, and derives a short hash from a string. Most methods repeat the
 * same lookup: they list all users with User.FindAllAsync, keep the first locally authenticated
 * local user, then query one property from it. The picture method writes userpic.png when asked,
 * and the Base64 method reads that file back from the same folder by default, so the cache must be
 * written before it is read. The alternative display-name method tries a domain directory lookup
 * first and falls back to the local user properties. The hash method does not depend on the
 * others.
 */
using System;
using System.DirectoryServices.AccountManagement;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Org.BouncyCastle.Crypto.Digests;
using Org.BouncyCastle.Utilities.Encoders;
using Vanara.PInvoke;
using Windows.Graphics.Imaging;
using Windows.Storage;
using Windows.System;
using Windows.System.Profile;

namespace PridaRo.Utils
{
    /// <summary>
    /// Holds only static methods and no fields, so no state is shared between calls apart from the
    /// cached picture file on disk.
    /// </summary>
    public sealed class UserUtils
    {
        
        /// <summary>
        /// Gets the current system user account image (PNG).
        /// </summary>
        public static async Task<Microsoft.UI.Xaml.Media.Imaging.BitmapImage> GetUserSystemPicture(bool saveToCache = false)
        {
            var users = await User.FindAllAsync();
            // A user is kept only if it is both locally authenticated and of local type; the first
            // such user in the returned list is used.
            var currentUser = users.Where(p => p.AuthenticationStatus == UserAuthenticationStatus.LocallyAuthenticated && p.Type == UserType.LocalUser)
                .FirstOrDefault();

            // Requests the 208x208 size; a null picture skips the whole block, and the method
            // returns null rather than the default picture.
            var userPicture = await currentUser.GetPictureAsync(UserPictureSize.Size208x208);

            if (userPicture != null)
            {
                try
                {
                    var stream = await userPicture.OpenReadAsync();
                    var bitmap = new Microsoft.UI.Xaml.Media.Imaging.BitmapImage();

                    // A zero-length stream carries no image data, so the bundled asset is shown
                    // instead of setting an empty source.
                    if (stream.Size > 0)
                    {
                        bitmap.SetSource(stream);
                    }
                    else
                    {
                        // Fallback a immagine default se stream vuoto
                        bitmap.UriSource = new Uri("ms-appx:///Assets/png/userpic.png");
                    }

                    if (saveToCache)
                    {
                        // Save the stream to a PNG file
                        stream.AsStream().Seek(0, SeekOrigin.Begin);
                        // The stream is rewound just above because SetSource may have advanced its
                        // position, and the decoder must start from the first byte;
                        // FileMode.Create replaces any earlier userpic.png.
                        using var fileStream = new FileStream(Path.Combine(FileUtils.GetZGAppData(), "userpic.png"), FileMode.Create, FileAccess.Write);
                        var decoder = await BitmapDecoder.CreateAsync(stream);
                        // Converting to BGRA8 with premultiplied alpha gives the PNG encoder one
                        // fixed pixel layout, whatever layout the source picture used.
                        var softwareBitmap = await decoder.GetSoftwareBitmapAsync(BitmapPixelFormat.Bgra8, BitmapAlphaMode.Premultiplied);
                        var encoder = await BitmapEncoder.CreateAsync(BitmapEncoder.PngEncoderId, fileStream.AsRandomAccessStream());
                        encoder.SetSoftwareBitmap(softwareBitmap);
                        // FlushAsync writes the encoded PNG into the file before the using
                        // declaration closes the file stream when the method returns.
                        await encoder.FlushAsync();
                    }

                    return bitmap;
                }
                catch
                {
                    // Any exception while reading, decoding or writing ends here, so a failed
                    // cache write also discards the bitmap already loaded and returns the bundled
                    // default picture.
                    return new Microsoft.UI.Xaml.Media.Imaging.BitmapImage(new Uri("ms-appx:///Assets/png/userpic.png"));
                }
            }

            return null;
        }


        /// <summary>
        /// Gets the cached user account image (PNG) as a Base64 string; fileName names another
        /// picture in the same folder (user.png, the signature picture picked in dlgCompression).
        /// </summary>
        public static async Task<string> UserPicToBase64String(string fileName = "userpic.png")
        {
            string userPicPath = Path.Combine(FileUtils.GetZGAppData(), fileName);
            // Reads the whole file into memory at once; the default name matches the file that
            // GetUserSystemPicture writes when saveToCache is true.
            byte[] bytes = File.ReadAllBytes(userPicPath);
            return Convert.ToBase64String(bytes);
        }


        /// <summary>
        /// Generate a SHAKE256 hash first 16 bytes to lowercase hex.
        /// </summary>
        public static string GetShake256HaskForString(string mInput)
        {
            byte[] inputBytes = Encoding.UTF8.GetBytes(mInput);
            var shake256 = new ShakeDigest(256);

            shake256.Reset();
            shake256.BlockUpdate(inputBytes, 0, inputBytes.Length);

            // The buffer is sized to the digest's full output, but only its first 16 bytes are
            // used below.
            byte[] fullOutput = new byte[shake256.GetDigestSize()];
            shake256.DoFinal(fullOutput, 0);

            // Sixteen bytes become 32 hex characters, or 128 bits, so the result has the same
            // length for any input, including an empty string.
            string hex128 = Hex.ToHexString(fullOutput, 0, 16);
            return hex128.ToLower();
        }








        /// <summary>
        /// Gets the current system user.
        /// </summary>
        public static async Task<string> GetUserSystemAccountName()
        {
            var users = await User.FindAllAsync();
            var currentUser = users
                .Where(p => p.AuthenticationStatus == UserAuthenticationStatus.LocallyAuthenticated
                            && p.Type == UserType.LocalUser)
                .FirstOrDefault();
            // GetPropertyAsync returns an object, and ToString turns it into the account name
            // text.
            return (await currentUser.GetPropertyAsync(KnownUserProperties.AccountName)).ToString();
        }

        /// <summary>
        /// Gets the current system display name.
        /// </summary>
        public static async Task<string> GetUserSystemDisplayName()
        {
            var users = await User.FindAllAsync();
            var currentUser = users
                .Where(p => p.AuthenticationStatus == UserAuthenticationStatus.LocallyAuthenticated
                            && p.Type == UserType.LocalUser)
                .FirstOrDefault();
            var firstName = await currentUser.GetPropertyAsync(KnownUserProperties.FirstName);
            var lastName = await currentUser.GetPropertyAsync(KnownUserProperties.LastName);

            // Both parts must be non-empty to build the combined form; for example, first name A
            // and last name B give "A B", while a missing last name falls through to the display
            // name.
            if(!string.IsNullOrEmpty(firstName.ToString()) && !string.IsNullOrEmpty(lastName.ToString()))
            {
                return firstName.ToString() + " " + lastName.ToString();
            }
            else
            {
                var displayName = await currentUser.GetPropertyAsync(KnownUserProperties.DisplayName);
                // When the display name is empty, the first name is read as a last resort, so the
                // result stays empty if that is empty too.
                if (displayName.Equals(string.Empty))
                {
                    displayName = await currentUser.GetPropertyAsync(KnownUserProperties.FirstName);
                }
                return displayName.ToString();
            }
           
        }



        /// <summary>
        /// Gets the current system display name.
        /// </summary>
        public static async Task<string> GetCurrentUserDisplayNameAlt()
        {
            string toReturn = "";
            try
            {
                // The domain context binds to the machine's domain; where none can be reached, the
                // constructor or the lookup throws and the empty catch leaves toReturn as it was.
                using (PrincipalContext context = new PrincipalContext(ContextType.Domain))
                {
                    // Environment.UserName is the logon name of the user running the process, and
                    // it is used as the identity to search for.
                    UserPrincipal findUser = UserPrincipal.FindByIdentity(context, Environment.UserName);

                    if (findUser != null)
                    {
                        toReturn = findUser.DisplayName;
                    }
                }
            }
            catch (Exception)
            {
            }

            // Only an empty string triggers the fallback to the local user properties.
            if (toReturn == "")
            {
                toReturn = await GetUserSystemDisplayName();
            }

            return toReturn;
        }


        /// <summary>
        /// Gets the current system user.
        /// </summary>
        public static async Task<string> GetUserSystemFirstName()
        {
            var users = await User.FindAllAsync();
            var currentUser = users
                .Where(p => p.AuthenticationStatus == UserAuthenticationStatus.LocallyAuthenticated
                            && p.Type == UserType.LocalUser)
                .FirstOrDefault();

            // Same user selection as above; the FirstName property is converted with ToString.
            return (await currentUser.GetPropertyAsync(KnownUserProperties.FirstName)).ToString();

        }

        /// <summary>
        /// Gets the current system LastName.
        /// </summary>
        public static async Task<string> GetUserSystemLastName()
        {
            var users = await User.FindAllAsync();
            var currentUser = users
                .Where(p => p.AuthenticationStatus == UserAuthenticationStatus.LocallyAuthenticated
                            && p.Type == UserType.LocalUser)
                .FirstOrDefault();

            // Same user selection as above; the LastName property is converted with ToString.
            return (await currentUser.GetPropertyAsync(KnownUserProperties.LastName)).ToString();

        }
    }
}
