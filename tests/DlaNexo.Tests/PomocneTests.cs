/*
 * Unit tests for the helper library, covering encryption round trips and the rejection of foreign
 * input. They also check working-day arithmetic across weekends and Polish holidays, month names,
 * Base64 and XML round trips, and reading and busy-checking a file.
 */
using System;
using System.IO;
using Xunit;

namespace DlaNexo.Tests
{
    public class PomocneTests
    {
        /// <summary>
        /// A public type with public properties and an implicit parameterless constructor, which
        /// XmlSerializer needs to write the object and rebuild it.
        /// </summary>
        public class Osoba
        {
            public string Imie { get; set; }
            public int Wiek { get; set; }
        }

        [Fact]
        public void SzyfrowanieOddajeTekstIOdrzucaObcy()
        {
            const string tekst = "Zażółć gęślą jaźń|123";
            Assert.Equal(tekst, Pomocne.Szyfrowanie.Deszyfruj(Pomocne.Szyfrowanie.Szyfruj(tekst)));
            Assert.Equal(tekst, Pomocne.Szyfrowanie.Deszyfrujv2(Pomocne.Szyfrowanie.Szyfrujv2(tekst)));
            // Input not produced by the matching encryptor comes back as an empty string rather
            // than raising an exception.
            Assert.Equal("", Pomocne.Szyfrowanie.Deszyfruj("to nie szyfr"));
            Assert.Equal("", Pomocne.Szyfrowanie.Deszyfrujv2("AAAAAAAAAAAAAAAAAAAAAA=="));
        }

        [Fact]
        public void DniRoboczePomijajaWeekendIDniWolne()
        {
            // piątek 8.11.2024; 9-10.11 weekend, 11.11 święto
            DateTime piatek = new DateTime(2024, 11, 8);
            DateTime sroda = new DateTime(2024, 11, 13);
            // Friday plus one working day skips the weekend and 11 November, landing on Tuesday
            // 12.
            Assert.Equal(new DateTime(2024, 11, 12), Pomocne.Pomocne.DodajDniRoboczych(piatek, 1));
            Assert.Equal(sroda, Pomocne.Pomocne.DodajDniRoboczych(piatek, 2));
            Assert.Equal(piatek, Pomocne.Pomocne.OdejmijDniRoboczych(sroda, 2));
            // The count includes both ends: Friday 8, Tuesday 12 and Wednesday 13 give 3.
            Assert.Equal(3, Pomocne.Pomocne.IleDniRoboczych(piatek, sroda));
            // Wielkanoc 31.03.2024, Boże Ciało czwartek 30.05.2024
            Assert.Equal(new DateTime(2024, 4, 2), Pomocne.Pomocne.DodajDniRoboczych(new DateTime(2024, 3, 29), 1));
            Assert.Equal(4, Pomocne.Pomocne.IleDniRoboczych(new DateTime(2024, 5, 27), new DateTime(2024, 5, 31)));
            Assert.Equal("Listopad", Pomocne.Pomocne.NazwaMiesiaca(11));
            Assert.Equal("Brak takiego miesiąca", Pomocne.Pomocne.NazwaMiesiaca(13));
        }

        [Fact]
        public void Base64IXmlOddajaWartosc()
        {
            Assert.Equal("Łódź 1", Pomocne.Pomocne.DecodeFrom64(Pomocne.Pomocne.EncodeTo64("Łódź 1")));

            string xml = Pomocne.Pomocne.XmlSerializeToString(new Osoba { Imie = "Gżegżółka", Wiek = 42 });
            Osoba osoba = Pomocne.Pomocne.XmlDeserializeFromString<Osoba>(xml);
            Assert.Equal("Gżegżółka", osoba.Imie);
            Assert.Equal(42, osoba.Wiek);
        }

        [Fact]
        public void PlikWczytanyINiezajety()
        {
            string plik = Path.GetTempFileName();
            try
            {
                File.WriteAllBytes(plik, new byte[] { 1, 2, 3, 250 });
                // Byte 250 checks that values above 127 come back unchanged.
                Assert.Equal(new byte[] { 1, 2, 3, 250 }, Pomocne.Pomocne.WczytajPlik(plik));
                Assert.False(Pomocne.Pomocne.CzyZajety(plik));
                // A missing file is reported as not busy.
                Assert.False(Pomocne.Pomocne.CzyZajety(plik + ".brak"));
            }
            finally
            {
                File.Delete(plik);
            }
        }
    }
}
