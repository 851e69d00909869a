/*
 * Tests the core helpers directly, with no servers. Each test pins the expected output of one
 * helper for ordinary input and for duplicate, empty, unknown or failing input. Some tests touch
 * state shared by the whole process: the CVar registry, a first-chance exception handler left
 * subscribed, and the working directory. DeviceTests, which use the working directory, join the
 * TempWorkingDirectory collection so xunit runs them one at a time with the other tests in it. The
 * restart test starts this assembly as a child process and reads its output and the arguments it
 * passed on.
 */
using System.Diagnostics;
using System.Reflection;
using SolneZo.Attributes;
using SolneZo.Cloud;
using SolneZo.Cloud.Json;
using SolneZo.Core;
using SolneZo.Core.Pipes;
using SolneZo.Core.Utilities;
using SolneZo.Core.Variables;
using SolneZo.Domain;

namespace SolneZo.Tests {
    public class CoreJobsTests {
        /// <summary>
        /// Caps each wait, so a helper that never signals fails the test and does not hang it.
        /// </summary>
        private static readonly TimeSpan Limit = TimeSpan.FromSeconds(10);

        [Fact]
        public void CVar_RegistersByNameAndTakesValuesOfItsType() {
            // Constructing a CVar is expected to register it in CVarRegistry under its name.
            var health = new CVar(CVarType.Int, "test_health", "Health points", 100);
            Assert.Contains(health, CVarRegistry.GetAllVariables());

            health.ForceUpdate(50);
            // A string given to an Int variable is expected to be ignored, so the value stays at
            // the 50 set just before.
            health.ForceUpdate("sixty");
            Assert.Equal(50, health.GetValue());
            Assert.Equal(100, health.DefaultValue);

            // A second CVar with a name already taken is expected to stay out of the registry.
            // Disposing it must not remove the variable registered first under that name.
            var duplicate = new CVar(CVarType.Int, "test_health");
            Assert.DoesNotContain(duplicate, CVarRegistry.GetAllVariables());
            duplicate.Dispose();
            Assert.Contains(health, CVarRegistry.GetAllVariables());

            health.Dispose();
            Assert.DoesNotContain(health, CVarRegistry.GetAllVariables());
            // The 31-character name is expected to be over the length limit. Shorter names such as
            // test_health pass.
            Assert.Throws<InvalidDataException>(() => new CVar(CVarType.Int, new string('n', 31)));
        }

        [Fact]
        public void CVarOfT_IsTyped() {
            var speed = new CVar<float>("test_speed", "Walk speed", 1.5f);
            speed.ForceUpdate(2.5f);

            Assert.Equal(2.5f, speed.GetValue());
            Assert.Equal(1.5f, speed.DefaultValue);
            // The generic CVar is expected to show in the untyped registry with the CVarType that
            // matches float.
            Assert.Contains(CVarRegistry.GetAllVariables(), variable => variable.Name == "test_speed" && variable.Type == CVarType.Float);

            // A name that is too long throws, and the finalizer of the unfinished variable runs safely.
            Assert.Throws<InvalidDataException>(() => new CVar<int>(new string('n', 31)));
            // Forcing a collection and waiting for finalizers makes the half-built variable's
            // finalizer run inside this test, not at some later point.
            GC.Collect();
            GC.WaitForPendingFinalizers();
        }

        /// <summary>
        /// Counts its runs and records the name of the thread it ran on. It signals Done when
        /// ThreadStart finishes.
        /// </summary>
        private sealed class CountingThread : RunnableThread {
            public int Runs;
            public string ThreadName;
            public readonly ManualResetEventSlim Done = new();

            public override void ThreadStart() {
                // Interlocked, because ThreadStart runs on another thread while the test reads
                // Runs.
                Interlocked.Increment(ref Runs);
                ThreadName = Thread.CurrentThread.Name;
                Done.Set();
            }
        }

        [Fact]
        public void RunnableThread_RunsOnceOnAThreadNamedAfterItsId() {
            var runnable = new CountingThread();
            // Run is called twice, and the second call is expected to start nothing.
            runnable.Run();
            runnable.Run();

            Assert.True(runnable.Done.Wait(Limit));
            // The pause gives a second run, if one were started, time to increment Runs before the
            // count is checked.
            Thread.Sleep(100);
            Assert.Equal(1, runnable.Runs);
            // The thread is expected to be named with the string form of Id.
            Assert.Equal(runnable.Id.ToString(), runnable.ThreadName);
        }

        [Fact]
        public async Task TaskEx_WaitsForTheConditionOrItsTimeout() {
            var flag = false;
            // flag turns true about 100 ms later on a pool thread. The last argument of each wait
            // is a timeout in milliseconds, as the timing check below shows.
            _ = Task.Delay(100).ContinueWith(_ => flag = true);
            await TaskEx.WaitUntil(() => flag, 10, 5000);
            Assert.True(flag);
            // WaitWhile returns at once here, because flag is already true.
            await TaskEx.WaitWhile(() => flag == false, 10, 5000);

            var clock = Stopwatch.StartNew();
            // Conditions that never change run both waits to their 200 ms timeout, about 400 ms in
            // all. They return normally and do not throw. The 350 lower bound allows for timer
            // slack.
            await TaskEx.WaitUntil(() => false, 10, 200);
            await TaskEx.WaitWhile(() => true, 10, 200);
            Assert.InRange(clock.ElapsedMilliseconds, 350, 5000);
        }

        [Fact]
        public async Task PipePeer_PassesBytesBothWays() {
            // A fresh GUID keeps the pipe name unique, so repeated or parallel runs do not
            // collide.
            var name   = "solnezo-test-" + Guid.NewGuid().ToString("N");
            var server = new PipePeer(PipeType.Server, name);
            var client = new PipePeer(PipeType.Client, name);

            // The server's wait starts before the client connects but is awaited only afterwards,
            // so neither side blocks the other.
            var connected = server.WaitForConnectionAsync();
            await client.WaitForConnectionAsync();
            await client.ClientStream.ConnectAsync(5000);
            await connected.WaitAsync(Limit);

            // One byte in each direction checks both ways of the same connection.
            server.ServerStream.WriteByte(7);
            Assert.Equal(7, client.ClientStream.ReadByte());
            client.ClientStream.WriteByte(9);
            Assert.Equal(9, server.ServerStream.ReadByte());
        }

        [Fact]
        public void ApplicationDomain_FirstChanceExceptionsReachTheHandlers() {
            var thrown = new InvalidTimeZoneException("seen first");
            Exception seen = null;
            // The handler stays subscribed after this test, so it filters by reference and ignores
            // exceptions thrown anywhere else.
            ApplicationDomain.Current.OnFirstChanceException += exception => {
                if (ReferenceEquals(exception, thrown)) seen = exception;
            };

            // The exception is caught at once, so seen can only have been set by a handler that
            // ran while it was in flight.
            try { throw thrown; } catch (InvalidTimeZoneException) { }
            Assert.Same(thrown, seen);
        }

        [Fact]
        public void Application_RestartAsAdministratorRunsTheSameCommandOrKeepsRunning() {
            // This assembly runs as a program, with a PATH that holds only a recording sudo, or none.
            var bin      = Directory.CreateTempSubdirectory("solnezo-").FullName;
            var sudo     = Path.Combine(bin, "sudo");
            var recorded = Path.Combine(bin, "arguments");
            // program is this test assembly, started with dotnet. "two words" checks that an
            // argument containing a space arrives as one argument.
            var program  = typeof(Program).Assembly.Location;
            string Run() {
                var start = new ProcessStartInfo("dotnet", new[] { program, "restart", "two words" }) { RedirectStandardOutput = true };
                // PATH holds only bin, so a sudo is found only once the script below exists there.
                start.Environment["PATH"] = bin;
                using var process = Process.Start(start);
                var output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return output;
            }

            // With no sudo, the child is expected to keep running and print "still running".
            Assert.Contains("still running", Run());

            // The script writes each argument on its own line. So the first line is the
            // executable, and the remaining lines are the original arguments in order.
            File.WriteAllText(sudo, $"#!/bin/sh\nprintf '%s\\n' \"$@\" > {recorded}\n");
            // Execute permission is needed for the script to run when found through PATH.
            File.SetUnixFileMode(sudo, UnixFileMode.UserRead | UnixFileMode.UserExecute);
            Assert.DoesNotContain("still running", Run());
            var arguments = File.ReadAllLines(recorded);
            Assert.Equal("dotnet", Path.GetFileName(arguments[0]));
            Assert.Equal(new[] { program, "restart", "two words" }, arguments[1..]);
            Directory.Delete(bin, true);
        }

        [Fact]
        public void StringUtils_SumParseAndKeyValuePairs() {
            // 195 is 97 + 98, the character codes of a and b, so GetSum adds up the characters'
            // values.
            Assert.Equal(195, "ab".GetSum());

            var guid = Guid.NewGuid();
            // ParseGuid accepts both the 32-digit N form and the hyphenated form. Input that is
            // too short or not hex gives Guid.Empty rather than an exception.
            Assert.Equal(guid, guid.ToString("N").ParseGuid());
            Assert.Equal(guid, guid.ToString().ParseGuid());
            Assert.Equal(Guid.Empty, "1234".ParseGuid());
            Assert.Equal(Guid.Empty, new string('x', 36).ParseGuid());

            // Pairs are split on & and then on =. A key without = maps to an empty string, and
            // c=2=3 keeps only 2, dropping whatever follows a second =.
            var pairs = "a=1&flag&c=2=3".ParseFromKvp();
            Assert.Equal(new Dictionary<string, string> { ["a"] = "1", ["flag"] = "", ["c"] = "2" }, pairs);
            // A repeated key is expected to throw ArgumentException rather than keep either value.
            Assert.Throws<ArgumentException>(() => "a=1&a=2".ParseFromKvp());
        }

        [Fact]
        public void ListUtils_TruncateAndFindAny() {
            var list = new List<int> { 0, 1, 2, 3 };
            // Truncating to the current length returns the same list instance. A shorter length
            // gives a list of the leading items.
            Assert.Same(list, list.Truncate(4));
            Assert.Equal(new[] { 0, 1 }, list.Truncate(2));

            // FindAny returns a found flag with the item, and (false, 0) when nothing matches. The
            // flag is what tells a found 0 from a miss.
            Assert.Equal((true, 0), list.FindAny(x => x == 0));
            Assert.Equal((false, 0), list.FindAny(x => x > 5));
        }

        [Fact]
        public void EnumUtilities_FindsTheAttributeOrThrows() {
            // Legacy_LaserTag carries LegacyAttribute but Hangar does not. Asking Hangar for it
            // throws SolneZoErrorException, whose message starts with error code 18.
            Assert.IsType<LegacyAttribute>(EnumUtilities.GetCustomAttribute<LegacyAttribute>(typeof(ActivityLevelIds), "Legacy_LaserTag"));

            var ex = Assert.Throws<SolneZoErrorException>(() => EnumUtilities.GetCustomAttribute<LegacyAttribute>(typeof(ActivityLevelIds), "Hangar"));
            Assert.StartsWith("(error code: 18)", ex.Message);
        }

        [Fact]
        public void ActionUtils_InvokesOnlyMatchingDelegates() {
            var got = 0;
            // SafelyInvoke is expected to call a delegate only when the given arguments match its
            // parameters, and to skip null. So only the first call sets got.
            ActionUtils.SafelyInvoke(new Action<int>(x => got = x), 5);
            ActionUtils.SafelyInvoke(new Action<int>(x => got = -1));
            ActionUtils.SafelyInvoke(null, 1);
            Assert.Equal(5, got);

            // An exception thrown inside the delegate is not swallowed. It arrives wrapped in
            // TargetInvocationException, with the original as InnerException.
            var ex = Assert.Throws<TargetInvocationException>(() => ActionUtils.SafelyInvoke(new Action(() => throw new InvalidOperationException())));
            Assert.IsType<InvalidOperationException>(ex.InnerException);
        }

        [Fact]
        public void ActivityIds_NamesCapacitiesScenesAndLevels() {
            // GetFriendlyName takes a scene id string and GetSceneEnum the scene object.
            // GetLocation takes either an ActivityLevels value or a level's GuidString.
            var discGolf = ActivitySceneIds.DiscGolf;
            Assert.Equal("Disc Golf", ActivitySceneIds.GetFriendlyName("c6272e24-8d04-4cfc-b192-9b85a2f0332a"));
            Assert.Equal(ActivityScenes.DISC_GOLF, ActivitySceneIds.GetSceneEnum(discGolf));
            Assert.Equal("Propulsion", discGolf.GetLocation(ActivityLevels.PROPULSION).FriendlyName);
            Assert.Equal("Lake", discGolf.GetLocation(ActivityLevelIds.Lake.GuidString).FriendlyName);

            Assert.Equal("Squads", ActivityLevelIds.GetFriendlyName(ActivityLevelIds.Squads));
            // Capacity is looked up by level id string, and this id is expected to give 12.
            Assert.Equal(12, ActivityLevelIds.GetCapacity("b010171f-4875-4e89-baba-61e878cd41e1"));
            Assert.True(ActivityLevelIds.Equals(ActivityLevelIds.Hangar, ActivityLevelIds.Legacy_LaserTag));
        }

        [Fact]
        public void ActivityIds_UnknownIdsGiveTheDefaults() {
            // A random GUID matches no known id, so each lookup gives its default: null names,
            // INVALID, capacity 0 and an "Invalid" location.
            var unknown = Guid.NewGuid().ToString();
            Assert.Null(ActivitySceneIds.GetFriendlyName(unknown));
            Assert.Equal(ActivityScenes.INVALID, ActivitySceneIds.GetSceneEnum(unknown));
            Assert.Null(ActivityLevelIds.GetFriendlyName(unknown));
            Assert.Equal(0, ActivityLevelIds.GetCapacity(unknown));
            // A real level that the scene lacks gives the same "Invalid" location as an unknown
            // id.
            Assert.Equal("Invalid", ActivitySceneIds.Park.GetLocation(ActivityLevels.LAKE).FriendlyName);
            Assert.Equal("Invalid", ActivitySceneIds.Park.GetLocation(unknown).FriendlyName);
        }

        [Fact]
        public void QueueHopper_PeeksAndDropsTheFrontOfItsCopy() {
            var queue  = new Queue<string>(new[] { "a", "b" });
            // The hopper works on a copy, so discarding its front leaves the source queue at two
            // items.
            var hopper = new QueueHopper<string>(queue);
            hopper.DiscardFront();
            Assert.Equal("b", hopper.PeekFront());
            Assert.Equal(2, queue.Count);

            hopper.DiscardFront();
            // Once the copy is empty, PeekFront throws InvalidOperationException as Queue.Peek
            // does, while DiscardFront throws ArgumentOutOfRangeException.
            Assert.Throws<InvalidOperationException>(() => hopper.PeekFront());
            Assert.Throws<ArgumentOutOfRangeException>(() => hopper.DiscardFront());
        }

        [Fact]
        public void OpenlabModels_CreateAndConvert() {
            // Rarity is cast from a number because OpenlabGiftRarity has no named members. The id
            // is expected within 10000 to 9999999.
            var gift = OpenlabGift.CreateAvatarItem((OpenlabGiftRarity) 2, 5, "hat", "Enjoy");
            Assert.InRange(gift.id, 10000, 9999999);
            // An avatar-item gift leaves the equipment fields as empty strings, not null.
            Assert.Equal(("hat", "", "", "Enjoy"), (gift.avatarItemDesc, gift.equipmentPrefabName, gift.equipmentModificationGuid, gift.message));
            var item = OpenlabAvatarItem.CreateFromGift(gift);
            // An item created from a gift is expected to start at unlocked level 1.
            Assert.Equal(("hat", 1), (item.AvatarItemDesc, item.UnlockedLevel));

            var skin = OpenlabGift.CreateEquipmentSkin((OpenlabGiftRarity) 1, 3, "paddle", "guid", "Skin");
            // The number passed after the rarity is expected to land in giftContext, 3 here, and
            // the avatar field stays empty.
            Assert.Equal(("", "paddle", "guid", 3), (skin.avatarItemDesc, skin.equipmentPrefabName, skin.equipmentModificationGuid, skin.giftContext));

            var session = new OpenlabGameSession { gameSessionId = 8, name = "Park", activityLevelId = "0a864c86-5a71-4e18-8041-8124e4dc9d98", maxCapacity = 6, eventId = 3 };
            var internalSession = OpenlabInternalGameSession.FromPublic(session);
            // FromPublic is expected to copy id, name, capacity and event, with eventId held as a
            // nullable. It starts players at 0 with an empty playerIds.
            Assert.Equal((8L, "Park", 6, 0, 3L), (internalSession.gameSessionId, internalSession.name, internalSession.maxCapacity, internalSession.players, internalSession.eventId.Value));
            Assert.Empty(internalSession.playerIds);

            internalSession.roomcode = "AbC";
            // Room codes are compared ignoring case, so "AbC" matches "aBc".
            Assert.True(internalSession.IsRoomcode("aBc"));
            Assert.False(internalSession.IsRoomcode("abd"));
            // Equivalent compares member by member, so converting back to OpenlabGameSession must
            // restore every field set at the start.
            Assert.Equivalent(session, OpenlabGameSession.FromInternal(internalSession));
        }

        [Fact]
        public void OpenlabModels_UseTheirJsonNames() {
            // The fields are expected to be written under capitalised JSON names.
            var json = Newtonsoft.Json.JsonConvert.SerializeObject(new OpenlabEquipmentItem { prefabName = "paddle", unlockedLevel = 2 });
            Assert.Contains("\"PrefabName\":\"paddle\"", json);
            Assert.Contains("\"UnlockedLevel\":2", json);

            var scope = Newtonsoft.Json.JsonConvert.DeserializeObject<AccessScope>("{\"Id\":\"x\",\"FriendlyName\":\"Scope\"}");
            Assert.Equal(("x", "Scope"), (scope.Id, scope.FriendlyName));
            // OpenlabBanishment is expected to keep the lowercase name isBan.
            Assert.Contains("\"isBan\":true", Newtonsoft.Json.JsonConvert.SerializeObject(new OpenlabBanishment { isBan = true }));
        }
    }

    /// <summary>
    /// Tests in one xunit collection never run in parallel, so these run one at a time with the
    /// rest of TempWorkingDirectory.Collection.
    /// </summary>
    [Collection(TempWorkingDirectory.Collection)]
    public class DeviceTests {
        [Fact]
        public void Device_KeepsItsMachineIdAndHashesTheSystemId() {
            using var directory = new TempWorkingDirectory();
            // The machine id is expected to be stored as text in assets/deviceMachineId.txt under
            // the temp directory, and read back unchanged on the next call.
            var id = Device.GetMachineId();
            Assert.Equal(id.ToString(), File.ReadAllText(Path.Combine(directory.Path, "assets", "deviceMachineId.txt")));
            Assert.Equal(id, Device.GetMachineId());

            // The system id is expected to be 32 upper-case hex digits and the same on every call.
            Assert.Matches("^[0-9A-F]{32}$", Device.GetSystemId());
            Assert.Equal(Device.GetSystemId(), Device.GetSystemId());
        }

        [Fact]
        public void Device_StoredZeroMakesANewIdAndTextThrows() {
            using var directory = new TempWorkingDirectory();
            var file = Path.Combine(directory.Path, "assets", "deviceMachineId.txt");
            // A stored 0 is expected to be replaced by a new id written back to the file. Text
            // that is not a number is not replaced and throws FormatException instead.
            File.WriteAllText(file, "0");
            Assert.NotEqual(0, Device.GetMachineId());
            Assert.NotEqual("0", File.ReadAllText(file));

            File.WriteAllText(file, "not a number");
            Assert.Throws<FormatException>(() => Device.GetMachineId());
        }
    }
}
