/*
 * Exercises `StorageService` directly, without starting the app. Each test builds the service over
 * a fresh `TestEnvironment` using the test logger, a file service pointed at the environment's
 * documents folder, and a `PermissionService` backed by `TestDialogService`. Objects go into named
 * folders under app data, while text and streams go to the documents folder.
 */
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using RalmeRia.Services.Implementations;
using Xunit;

namespace RalmeRia.Tests
{
    public class StorageServiceTests
    {
        /// <summary>
        /// A minimal type to store and read back as an object.
        /// </summary>
        public class Note
        {
            public string Text { get; set; }
        }

        private static StorageService Storage(TestEnvironment env)
        {
            var dialogs = new TestDialogService();
            return new StorageService(new TestLogger(), new TestFileService(env.DocumentsFolder), new PermissionService(dialogs));
        }

        [Fact]
        public async Task Objects_are_written_read_listed_and_removed()
        {
            using var env = new TestEnvironment();
            var storage = Storage(env);

            var path = await storage.WriteObjectToFile(new Note { Text = "a" }, "Folder_Notes", "first");
            await storage.WriteObjectToFile(new Note { Text = "b" }, "Folder_Notes", "second");
            var read = await storage.ReadObjectFromFile<Note>("Folder_Notes", "first");
            var listed = await storage.ReadAllObjectsFromFolder<Note>("Folder_Notes");
            await storage.RemoveSingleFileInFolder("Folder_Notes", "first");
            var afterRemove = await storage.ReadAllObjectsFromFolder<Note>("Folder_Notes");
            await storage.RemoveAllFilesInFolder("Folder_Notes");

            // Objects are written under the app data folder in a subfolder named by the folder
            // argument, with the file name used as given.
            Assert.Equal(Path.Combine(env.AppDataFolder, "Folder_Notes", "first"), path);
            Assert.Equal("a", read.Text);
            // Sorted because the folder listing order is not asserted.
            Assert.Equal(new[] { "a", "b" }, listed.Select(x => x.Text).OrderBy(x => x));
            Assert.Equal("b", Assert.Single(afterRemove).Text);
            Assert.Empty(await storage.ReadAllObjectsFromFolder<Note>("Folder_Notes"));
        }

        [Fact]
        public async Task A_missing_folder_or_file_gives_default()
        {
            using var env = new TestEnvironment();
            var storage = Storage(env);
            // Writes one file first so the missing-file case runs against a folder that exists.
            await storage.WriteObjectToFile(new Note { Text = "a" }, "Folder_Notes", "first");

            Assert.Null(await storage.ReadObjectFromFile<Note>("Folder_Missing", "first"));
            Assert.Null(await storage.ReadObjectFromFile<Note>("Folder_Notes", "missing"));
            Assert.Empty(await storage.ReadAllObjectsFromFolder<Note>("Folder_Missing"));
        }

        [Fact]
        public async Task Text_and_streams_go_to_the_documents_folder_whole()
        {
            using var env = new TestEnvironment();
            var storage = Storage(env);
            var stream = new MemoryStream();
            // After `Write` the stream's position is at its end. The full "report" expected below
            // means the service writes the buffer from its start.
            stream.Write(Encoding.UTF8.GetBytes("report"));

            var textPath = await storage.WriteStringToFile("costs.csv", "a;b");
            var streamPath = await storage.WriteMemoryStreamToFile("report.pdf", stream);

            Assert.Equal("a;b", File.ReadAllText(Path.Combine(env.DocumentsFolder, "costs.csv")));
            Assert.Equal("report", File.ReadAllText(Path.Combine(env.DocumentsFolder, "report.pdf")));
            Assert.Equal(Path.Combine(env.DocumentsFolder, "report.pdf"), streamPath);
            Assert.Equal(Path.Combine(env.DocumentsFolder, "costs.csv"), textPath);
        }
    }
}
