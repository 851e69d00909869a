/*
 * Tests that UUID values are created, parsed and compared as expected, that Error values throw and
 * compare correctly, and that the two MD5 helpers agree on a known input. Each test stands alone
 * and shares no state with the others.
 */
using SolneZo.Core;
using SolneZo.Core.Crypto;

namespace SolneZo.Tests {
    public class IdsAndErrorsTests {
        [Fact]
        public void UUID_CreatesUniqueIdsWithTheirGuidForm() {
            var id = UUID.CreateUnique();
            // A unique id is 32 characters long, the Guid "N" format of hex digits with no
            // hyphens.
            Assert.Equal(32, id.UuidValue.Length);
            Assert.Equal(id.UuidValue, id.GuidValue.ToString("N"));
            Assert.True(id == (UUID) id.Clone());

            var guid = Guid.NewGuid();
            Assert.Equal(guid, UUID.Create(guid).GuidValue);
            // The 32-digit "N" string parses back to the same Guid that the UUID was made from.
            Assert.Equal(guid, UUID.Create(guid.ToString("N")).GuidValue);
            // Equality compares the raw strings, so two forms of one Guid differ.
            Assert.True(UUID.Create(guid) != UUID.Create(guid.ToString("N")));

            // Two ids whose hash codes collide are still not equal.
            var collision = Enumerable.Range(0, 300).Select(i => UUID.Create(i.ToString())).GroupBy(x => x.GetHashCode()).First(g => g.Count() > 1).ToList();
            // If no two of the 300 small strings share a hash code, First throws and the test
            // fails before this check is reached.
            Assert.False(collision[0].Equals(collision[1]));
        }

        [Fact]
        public void UUID_UnparsableOrEmptyValuesGiveTheEmptyGuid() {
            // A string that is not a Guid, even one of the right length, yields Guid.Empty instead
            // of throwing.
            Assert.Equal(Guid.Empty, UUID.Create("not a guid").GuidValue);
            Assert.Equal(Guid.Empty, UUID.Create("zzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzz").GuidValue);
            // The parameterless constructor gives a value equal to UUID.Empty.
            Assert.True(UUID.Empty == new UUID());
            // An unset UUID, such as a field's default, hashes and compares as the empty one.
            Assert.Contains(default(UUID), new HashSet<UUID> { UUID.Empty });
        }

        [Fact]
        public void Error_ThrowRaisesItsCodeAndMessage() {
            var error = Error.Create(7, "Broken", "part");
            // The method group error.Throw is passed directly as the Action that should throw.
            var ex = Assert.Throws<SolneZoErrorException>(error.Throw);
            // The message reads "(error code: N) message, Detail = detail", and ToString gives
            // exactly the same text.
            Assert.Equal("(error code: 7) Broken, Detail = part", ex.Message);
            Assert.Equal(error.ToString(), ex.Message);

            ex = Assert.Throws<SolneZoErrorException>(() => Error.CreateThrow(9, "No detail"));
            // With no detail given, the ", Detail = …" suffix is left out completely.
            Assert.Equal("(error code: 9) No detail", ex.Message);
        }

        [Fact]
        public void Error_EmptyAndSafeThrowRaiseNothing() {
            // Neither call may throw, or the test fails.
            Error.Empty.Throw();
            Error.CreateSafeThrow(5, "Logged only");

            var error = Error.Create(5, "Real");
            Assert.True(error != Error.Empty);
            Assert.False(error == Error.Empty);

            // The == and != operators accept null on either side without throwing.
            Error none = null;
            Assert.True(error != null);
            Assert.False(error == null);
            Assert.True(none == null);
            Assert.False(none != null);
        }

        [Fact]
        public void Hashes_GiveTheMD5OfTheirInput() {
            var bytes = System.Text.Encoding.UTF8.GetBytes("abc");
            // Both values are the MD5 of "abc": FileHash returns the 16-byte digest as Base64, and
            // MD5Hash returns it as lowercase hex.
            Assert.Equal("kAFQmDzST7DWlj99KOF/cg==", FileHash.CreateHash(bytes));
            Assert.Equal("900150983cd24fb0d6963f7d28e17f72", "abc".MD5Hash());
        }
    }
}
