/*
 * Checks that convertCh replaces each Chinese character by its pinyin syllable in capitals, with
 * no separator, keeps letters, digits and punctuation, and returns unchanged a character it has no
 * syllable for.
 */
using RevitExportUSX;
using Xunit;

namespace RevitExporter.Tests
{
    public class EcanConvertToChTests
    {
        [Fact]
        public void CategoryNamesBecomeFolderNames()
        {
            Assert.Equal("QIANG", EcanConvertToCh.convertCh("墙"));
            Assert.Equal("LOUBAN", EcanConvertToCh.convertCh("楼板"));
            Assert.Equal("WEIDINGYI", EcanConvertToCh.convertCh("未定义"));
        }

        /// <summary>
        /// B, 1 and the hyphen are kept, while 层 becomes CENG and 墙 becomes QIANG.
        /// </summary>
        [Fact]
        public void OtherCharactersStay() => Assert.Equal("B1CENG-QIANG", EcanConvertToCh.convertCh("B1层-墙"));

        [Fact]
        public void FirstAndLastSyllables()
        {
            Assert.Equal("A", EcanConvertToCh.convertCh("啊"));   // 0xB0A1
            Assert.Equal("ZUO", EcanConvertToCh.convertCh("座")); // 0xD7F9
        }

        [Fact]
        public void SecondLevelCharacterStays() => Assert.Equal("亍", EcanConvertToCh.convertCh("亍")); // 0xD8A1
    }
}
