/*
 * Tests the person-name type: parsing '=' separated groups (alphabetic, ideographic, phonetic) of
 * '^' separated components, reading and setting parts, writing back through ToString and the DICOM
 * form, and the limits that make construction or setters throw ArgumentException.
 */
using System;
using _fenlaVik;
using Xunit;

namespace CommonModules.Tests
{
    public class PNTests
    {
        [Fact]
        public void SplitsReadsSetsAndWritesBackAName()
        {
            var name = new PN("Yamada=山田^Tarou=太郎");

            Assert.Equal("Yamada", name.AlphabeticFamilyNameComplex);
            Assert.Equal("山田", name.IdeographicFamilyNameComplex);
            // A group absent from the input reads as null, not as an empty string.
            Assert.Null(name.PhoneticFamilyNameComplex);
            Assert.Equal("Tarou", name.AlphabeticGivenNameComplex);
            Assert.Equal("太郎", name.IdeographicGivenNameComplex);
            Assert.Equal("Yamada=山田^Tarou=太郎", name.ToString());

            name.PhoneticGivenNameComplex = "たろう";
            name.AlphabeticNamePrefix = "Mr.";
            // GetNamePart takes the component index first, then the group index, so (1, 2) is the
            // phonetic given name.
            Assert.Equal("たろう", name.GetNamePart(1, 2));
            // Setting the prefix, component 3, leaves the middle-name slot empty, giving "^^Mr.".
            Assert.Equal("Yamada=山田^Tarou=太郎=たろう^^Mr.", name.ToString());

            var groups = new PN("A=B^C=D");
            Assert.Equal(new[] { "A", "B", "C", "D" }, new[] { groups.GetNamePart(0, 0), groups.GetNamePart(0, 1), groups.GetNamePart(1, 0), groups.GetNamePart(1, 1) });
            Assert.Equal("", new PN("").ToString());
        }

        [Fact]
        public void DicomRepresentationFoldsTheMiddleAndSixthComponents()
        {
            var name = new PN("Doe^John^Q^Dr.^Jr.^MD");

            Assert.Equal("Doe^John^Q^Dr.^Jr.^MD", name.ToString());
            // The DICOM form appends the middle name to the given name and the sixth component to
            // the suffix, each with a space, and empties their own slots.
            Assert.Equal("Doe^John Q^^Dr.^Jr. MD^", name.GetDicomRepresentation());
        }

        [Fact]
        public void RefusesPartsBeyondTheLimits()
        {
            var animal = new PN("Smith^Rex", IsVeterinaryUse: true);
            Assert.Equal("Rex", animal.AlphabeticAnimalName);
            Assert.Equal("Smith^Rex", animal.GetDicomRepresentation());
            // A veterinary name takes only family and animal name, so a third component is
            // refused.
            Assert.Throws<ArgumentException>(() => new PN("Smith^Rex^Jr.", IsVeterinaryUse: true));
            Assert.Throws<ArgumentException>(() => animal.AlphabeticMiddleName = "x");

            // Seven components, or four groups, exceed the limits.
            Assert.Throws<ArgumentException>(() => new PN("A^B^C^D^E^F^G"));
            Assert.Throws<ArgumentException>(() => new PN("A=B=C=D"));
            Assert.Throws<ArgumentException>(() => new PN("A=B=C=D^E"));
        }
    }
}
