/*
 * Edits the signed-in attendee's own profile, opened from the side menu, and checks each change in
 * the store. Text fields are saved, hiding the profile asks for confirmation, an empty last name
 * is refused, and a photo from the library is uploaded and then removed.
 */
using System;
using System.IO;
using System.Linq;
using Dalladex.Fentevik.Guide.PCL.LocalizedResources;
using FentevikApi;
using Xunit;

namespace Fentevik.Tests.Guide.People
{
    /// <summary>Maria's own profile at Fjord Developer Days, opened from the side menu.</summary>
    public class ProfileTests : GuideAppTest
    {
        /// <summary>
        /// Reads the registration from the store on every access, so each WaitUntil poll sees the
        /// latest saved values.
        /// </summary>
        private Registration Marias => InStore(s => s.Registrations.Single(x => x.RegistrationId == MariaRegistrationId));

        private void OpenProfile()
        {
            OpenEvent();
            Screen.Send("menu");
            OpenLoaded("tap Maria Lopez", "Organization: [Lopez Consulting]");
            Assert.Contains(Page(strings.ProfileSettings), Screen.Text);
        }

        [Fact]
        public void ProfileFieldsAreSavedOnLeavingAndHidingItAsksFirst()
        {
            OpenProfile();

            Do("type Title Principal consultant", "Title: [Principal consultant]");
            WaitUntil(() => Marias.Title == "Principal consultant", "the title is saved");
            Do("type First name Mariana", "First name: [Mariana]");
            WaitUntil(() => Marias.FirstName == "Mariana", "the first name is saved");

            // Hiding the profile asks first: Cancel leaves it shared, and Continue hides it.
            Do($"toggle {strings.ProfileStatusVisible}", strings.HideProfileDesc);
            Do($"answer {strings.Cancel}", strings.ProfileStatusVisible);
            WaitUntil(() => Marias.ShareProfile, "the profile stays shared");
            Do($"toggle {strings.ProfileStatusVisible}", strings.HideProfileDesc);
            Do($"answer {strings.Continue}", strings.ProfileStatusHidden);
            WaitUntil(() => !Marias.ShareProfile, "the profile is hidden");

            Screen.Send("menu");
            // The side menu row shows the changed first name, so the edit is used beyond the
            // profile page.
            Screen.WaitFor($"1. Mariana Lopez | {Maria}");
        }

        [Fact]
        public void EmptyNameIsRefusedAndNotSaved()
        {
            OpenProfile();

            // Typing nothing empties the last name, and the app answers with the required field
            // alert.
            Do("type Last name", strings.RequiredField);

            Do("answer OK", "Last name: []");
            // The store keeps the earlier last name.
            Assert.Equal("Lopez", Marias.LastName);
        }

        [Fact]
        public void PhotoFromTheLibraryIsUploadedAndCanBeRemoved()
        {
            // The picture is placed one folder above the files folder, giving the upload check a
            // separate copy to compare against.
            var picture = Path.Combine(FilesFolder, "..", "me.png");
            File.Copy(SeedFile("person.png"), picture);
            // The variable is set before the library is chosen and is cleared in finally, so later
            // tests in the same process do not see it.
            Environment.SetEnvironmentVariable("FENTEVIK_MEDIA_FILE", picture);
            try
            {
                OpenProfile();

                Do($"tap {strings.ChangeProfilePic}", $"--- choose: {strings.ChangeProfilePic} ---");
                Screen.Send($"answer {strings.ChooseFromLibrary}");
                // The uploaded photo's path gets the "files/profile-3-" prefix, and the stored
                // bytes under its file name must equal the picked picture.
                WaitUntil(() => Marias.PhotoUri?.StartsWith("files/profile-3-") == true, "the photo is uploaded");
                Assert.Equal(File.ReadAllBytes(picture), InStore(s => s.Files[Path.GetFileName(Marias.PhotoUri)]));

                Do($"tap {strings.ChangeProfilePic}", $"--- choose: {strings.ChangeProfilePic} ---");
                Screen.Send($"answer {strings.RemovePhoto}");
                WaitUntil(() => Marias.PhotoUri == null, "the photo is removed");
            }
            finally
            {
                Environment.SetEnvironmentVariable("FENTEVIK_MEDIA_FILE", null);
            }
        }
    }
}
