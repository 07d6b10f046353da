/*
 * Turns a string of decimal digits into base64-like text and back, using a different lookup table
 * for each output position. Encode packs the digit bytes into a bit string padded to a multiple of
 * 24 bits. It looks up each full 6-bit group in the table for its position in normal64_list and
 * switches to padding64_list for the single group that holds padding. It writes "=" for each group
 * made only of padding. Decode walks the text backwards through the same two lists to rebuild the
 * bit string, then cuts it into bytes. Both rely on TableInit having filled the lists in the
 * constructor, and both append trace lines to the debug builder.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace PrintService
{
    public class FXPasswordService
    {
        /// <summary>
        /// Field initializers for normal64_list and padding64_list run before this body, so
        /// TableInit can add to them. Without this call both lists stay empty and Encode or Decode
        /// throws on the first index.
        /// </summary>
        public FXPasswordService()
        {
            //init normal 64 base
            TableInit();
        }

        /// <summary>
        /// Each row has seven characters. The first six are a 6-bit pattern written in '0' and '1',
        /// and the seventh is the character used for that pattern at this table's position. Lookups
        /// compare only the first six characters when encoding and only the last one when decoding.
        /// Rows of "-------" match no pattern built from '0' and '1'; they pad each table to the
        /// ten rows that the lookup loops scan. The same row content can appear in several tables,
        /// because the position, not the array name, decides which table is used.
        /// </summary>
        private void TableInit()
        {
            // time 0 ,7 input bits
            normal64_1 = new string[] {
                                    "001100Q",      //0000 0000
                                    "001101R",      //0000 0001
                                    "001110S",      //0000 0010
                                    "-------",      //0000 0011
                                    "-------",      //0000 0100
                                    "-------",      //0000 0101
                                    "-------",      //0000 0110
                                    "-------",      //0000 0111
                                    "-------",      //0000 1000
                                    "-------"};     //0000 1001

            // time 3 ,6 input bits
            normal64_2 = new string[] { 
                                    "000011F",      //0000 0000  
                                    "010011V",      //0001 0011
                                    "100011l",      //0010 0011
                                    "1100111",      //0011 0011
                                    "-------",      //0000 0100
                                    "-------",      //0000 0101
                                    "-------",      //0000 0110
                                    "-------",      //0000 0111
                                    "-------",      //0000 1000
                                    "-------"};     //0000 1001

            // time 6 , 5 input bits
            normal64_3 = new string[] { 
                                    "000000Z",      //0000 0000 
                                    "000100d",      //0000 0100
                                    "001000R",      //0000 1000
                                    "001100V",      //0000 1100
                                    "010000J",      //0001 0000
                                    "010100N",      //0001 0100
                                    "011000B",      //0001 1000
                                    "011100F",      //0001 1100
                                    "1000005",      //0010 0000
                                    "1001009"};     //0010 0100

            // time 12 , 2 input bits
            normal64_4 = new string[] { 
                                    "110000D",      //0011 0000
                                    "110001C",      //0011 0001
                                    "110010B",      //0011 0010
                                    "110011A",      //0011 0011
                                    "110100H",      //0011 0100
                                    "110101G",      //0011 0101
                                    "110110F",      //0011 0110
                                    "110111E",      //0011 0111
                                    "111000L",      //0011 1000
                                    "111001K"};     //0011 1001

            //time 1 , 7 input bits
            normal64_5 = new string[] { 
                                    "001100R",      //0000 0000
                                    "001101Q",      //0000 0001
                                    "001110T",      //0000 0010
                                    "-------",      //0000 0011
                                    "-------",      //0000 0100
                                    "-------",      //0000 0101
                                    "-------",      //0000 0110
                                    "-------",      //0000 0111
                                    "-------",      //0000 1000
                                    "-------"};     //0000 1001

            //time 4 , 6 input bits
            normal64_6 = new string[] { 
                                    "0000110",      //0000 0000
                                    "010011k",      //0001 0011
                                    "100011U",      //0010 0011 
                                    "110011E",      //0011 0011
                                    "-------",      //0000 0101
                                    "-------",      //0000 0110
                                    "-------",      //0000 0111
                                    "-------",      //0000 1000
                                    "-------",      //0000 1001
                                    "-------"};     //0000 1010

            // time 7 , 5 input bits
            normal64_7 = new string[] {
                                    "000000B",      //0000 0000
                                    "000100F",      //0000 0100
                                    "001000J",      //0000 1000
                                    "001100N",      //0000 1100
                                    "010000R",      //0001 0000
                                    "010100V",      //0001 0100
                                    "011000Z",      //0001 1000
                                    "011100d",      //0001 1100
                                    "100000h",      //0010 0000
                                    "100100l"};     //0010 0100

            // time 13 , 2 input bits
            normal64_8 = new string[] { 
                                    "110000W",      //0011 0000
                                    "110001X",      //0011 0001 
                                    "110010U",      //0011 0010
                                    "110011V",      //0011 0011
                                    "110100S",      //0011 0100
                                    "110101T",      //0011 0101
                                    "110110Q",      //0011 0110
                                    "110111R",      //0011 0111
                                    "111000e",      //0011 1000
                                    "111001f"};     //0011 1001

            // time 2 ,7 input bits 
            normal64_9 = new string[] {
                                    "001100Q",      //0000 0000
                                    "001101R",      //0000 0001
                                    "001110S",      //0000 0010
                                    "-------",      //0000 0011
                                    "-------",      //0000 0100
                                    "-------",      //0000 0101
                                    "-------",      //0000 0110
                                    "-------",      //0000 0111
                                    "-------",      //0000 1000
                                    "-------"};     //0000 1001


            // time 5 , 6 input bits
            normal64_10 = new string[] { 
                                    "0000110",      //0000 0000
                                    "010011k",      //0001 0011
                                    "100011U",      //0010 0011 
                                    "110011E",      //0011 0011
                                    "-------",      //0000 0101
                                    "-------",      //0000 0110
                                    "-------",      //0000 0111
                                    "-------",      //0000 1000
                                    "-------",      //0000 1001
                                    "-------"};     //0000 1010

            // time 8 , 5 input bits
            normal64_11 = new string[] { 
                                    "000000d",      //0000 0000
                                    "000100Z",      //0000 0100
                                    "001000V",      //0000 1000
                                    "001100R",      //0000 1100
                                    "010000N",      //0001 0000
                                    "010100J",      //0001 0100
                                    "011000F",      //0001 1000
                                    "011100B",      //0001 1100
                                    "1000009",      //0010 0000
                                    "1001005"};     //0010 0100

            // time 14 , 2 input bits
            normal64_12 = new string[] { 
                                    "110000A",      //0011 0000
                                    "110001B",      //0011 0001 
                                    "110010C",      //0011 0010
                                    "110011D",      //0011 0011
                                    "110100E",      //0011 0100
                                    "110101F",      //0011 0101
                                    "110110G",      //0011 0110
                                    "110111H",      //0011 0111
                                    "111000I",      //0011 1000
                                    "111001J"};     //0011 1001

            // time 3 , 7 input bits
            normal64_13 = new string[]{ 
                                    "001100V",      //0000 0000
                                    "001101U",      //0000 0001
                                    "001110X",      //0000 0010
                                    "-------",      //0000 0011
                                    "-------",      //0000 0100
                                    "-------",      //0000 0101
                                    "-------",      //0000 0110
                                    "-------",      //0000 0111
                                    "-------",      //0000 1000
                                    "-------"};     //0000 1001

            // time 6 , 6 input bits
            normal64_14 = new string[] { 
                                    "000011k",      //0000 0000
                                    "0100110",      //0001 0011
                                    "100011E",      //0010 0011 
                                    "110011U",      //0011 0011
                                    "-------",      //0000 0101
                                    "-------",      //0000 0110
                                    "-------",      //0000 0111
                                    "-------",      //0000 1000
                                    "-------",      //0000 1001
                                    "-------"};     //0000 1010

            // time 9 , 5 input bits
            normal64_15 = new string[] { 
                                    "000000N",      //0000 0000
                                    "000100J",      //0000 0100
                                    "001000F",      //0000 1000
                                    "001100B",      //0000 1100
                                    "010000d",      //0001 0000
                                    "010100Z",      //0001 0100
                                    "011000V",      //0001 1000
                                    "011100R",      //0001 1100
                                    "100000t",      //0010 0000
                                    "100100p"};     //0010 0100

            // time 15 , 2 input bits
            normal64_16 = new string[]{ 
                                    "110000H",      //0011 0000
                                    "110001G",      //0011 0001 
                                    "110010F",      //0011 0010
                                    "110011E",      //0011 0011
                                    "110100D",      //0011 0100
                                    "110101C",      //0011 0101
                                    "110110B",      //0011 0110
                                    "110111A",      //0011 0111
                                    "111000P",      //0011 1000
                                    "111001O"};     //0011 1001

            // time 0 =, 2 zero input bits
            padding64_dummy = new string[]{ 
                                    "-------",      //0000 0000
                                    "-------",      //0000 0001
                                    "-------",      //0000 0010
                                    "-------",      //0000 0011
                                    "-------",      //0000 0100
                                    "-------",      //0000 0101
                                    "-------",      //0000 0110
                                    "-------",      //0000 0111
                                    "-------",      //0000 1000
                                    "-------"};     //0000 1001

            // time 1 =, 2 zero input bits
            padding64_2 = new string[] { 
                                    "000000A",      //0000 0000
                                    "010000Q",      //0001 0000
                                    "100000g",      //0010 0000
                                    "110000w",      //0011 0000
                                    "-------",      //0000 0100
                                    "-------",      //0000 0101
                                    "-------",      //0000 0110
                                    "-------",      //0000 0111
                                    "-------",      //0000 1000
                                    "-------"};     //0000 1001

            //time 2 =, 4 zero input bits
            padding64_3 = new string[] { 
                                    "000000Y",      //0000 0000 
                                    "000100c",      //0000 0100
                                    "001000Q",      //0000 1000
                                    "001100U",      //0000 1100
                                    "010000I",      //0001 0000
                                    "010100M",      //0001 0100
                                    "011000A",      //0001 1000
                                    "011100E",      //0001 1100
                                    "1000004",      //0010 0000
                                    "1001008"};     //0010 0100

            // time 3 =, 2 zero input bits
            //padding64_4  the same with normal64_8 but remove last char

            // time 4 =, 2 zero input bits
            //the same with normal64_4 but remove last char

            // time 5 =, 2 zero input bits
            //the same with padding64_2

            // time 6 =, 2 zero input bits
            padding64_6 = new string[] { 
                                    "000000w",      //0000 0000
                                    "010000g",      //0001 0000 
                                    "100000Q",      //0010 0000
                                    "110000A",      //0011 0000
                                    "-------",      //0000 0101
                                    "-------",      //0000 0110
                                    "-------",      //0000 0111
                                    "-------",      //0000 1000
                                    "-------",      //0000 1001
                                    "-------"};     //0000 1010


            //time 7 =, 4 zero input bits
            padding64_7 = new string[] { 
                                    "000000A",      //0000 0000
                                    "000100E",      //0000 0100
                                    "001000I",      //0000 1000
                                    "001100M",      //0000 1100
                                    "010000Q",      //0001 0000
                                    "010100U",      //0001 0100
                                    "011000Y",      //0001 1000
                                    "011100c",      //0001 1100
                                    "100000g",      //0010 0000
                                    "100100k"};     //0010 0100

            // time 8 =, 2 zero input bits
            //padding64_8  the same with normal64_8

            // time 9 =, 2 zero input bits
            //padding64_9  the same with normal64_4

            // time 10 =, 2 zero input bits
            padding64_10 = new string[] { 
                                    "000000w",      //0000 0000
                                    "010000g",      //0001 0000 
                                    "100000Q",      //0010 0000
                                    "110000A",      //0011 0000
                                    "-------",      //0000 0101
                                    "-------",      //0000 0110
                                    "-------",      //0000 0111
                                    "-------",      //0000 1000
                                    "-------",      //0000 1001
                                    "-------"};     //0000 1010

            //time 11 =, 4 zero input bits
            padding64_11 = new string[] { 
                                    "000000c",      //0000 0000
                                    "000100Y",      //0000 0100
                                    "001000U",      //0000 1000
                                    "001100Q",      //0000 1100
                                    "010000M",      //0001 0000 
                                    "010100I",      //0001 0100
                                    "011000E",      //0001 1000
                                    "011100A",      //0001 1100
                                    "1000008",      //0010 0000
                                    "1001004"};     //0010 0100

            //time 12 =, 2 zero input bits
            //padding64_12  the same with normal64_12 but remove last char

            // time 13 =, 2 zero input bits
            //padding64_13 the same with normal64_13 but remove last char

            // time 15 =, 2 zero input bits
            padding64_14 = new string[] { 
                                    "000000g",      //0000 0000
                                    "010000w",      //0001 0000 
                                    "100000A",      //0010 0000
                                    "110000Q",      //0011 0000
                                    "-------",      //0000 0101
                                    "-------",      //0000 0110
                                    "-------",      //0000 0111
                                    "-------",      //0000 1000
                                    "-------",      //0000 1001
                                    "-------"};     //0000 1010

            //time 16 =, 4 zero input bits
            padding64_15 = new string[] { 
                                    "000000M",      //0000 0000
                                    "000100I",      //0000 0100
                                    "001000E",      //0000 1000
                                    "001100A",      //0000 1100
                                    "010000c",      //0001 0000 
                                    "010100Y",      //0001 0100
                                    "011000U",      //0001 1000
                                    "011100Q",      //0001 1100
                                    "100000s",      //0010 0000
                                    "100100o"};     //0010 0100

            // List index k is the table for the k-th six-bit group, counting from 0. Encode
            // reaches it through table_index and Decode through the 1-based character position
            // minus one. Sixteen tables cover at most sixteen output characters, i.e. twelve
            // digits (96 bits). A 13th digit would need index 16, and the List indexer throws.
            normal64_list.Add(normal64_1);      //0 
            normal64_list.Add(normal64_2);      //1
            normal64_list.Add(normal64_3);      //2
            normal64_list.Add(normal64_4);      //3
            normal64_list.Add(normal64_5);      //4
            normal64_list.Add(normal64_6);      //5
            normal64_list.Add(normal64_7);      //6
            normal64_list.Add(normal64_8);      //7
            normal64_list.Add(normal64_9);      //8
            normal64_list.Add(normal64_10);     //9
            normal64_list.Add(normal64_11);     //10
            normal64_list.Add(normal64_12);     //11
            normal64_list.Add(normal64_13);     //12
            normal64_list.Add(normal64_14);     //13
            normal64_list.Add(normal64_15);     //14
            normal64_list.Add(normal64_16);     //15

            // Only slots that Encode can reach for its padding group hold real tables. That group
            // sits at index 1, 5, 9 or 13 when the digit count leaves one byte after groups of
            // three, and at 2, 6, 10 or 14 when it leaves two. The other eight slots hold
            // padding64_dummy. Example with 4 digits: five full groups use bits 0–29, so the
            // padding group is index 5, which is padding64_6.
            padding64_list.Add(padding64_dummy);        //0
            padding64_list.Add(padding64_2);            //1
            padding64_list.Add(padding64_3);            //2
            padding64_list.Add(padding64_dummy);        //3
            padding64_list.Add(padding64_dummy);        //4
            padding64_list.Add(padding64_6);            //5
            padding64_list.Add(padding64_7);            //6
            padding64_list.Add(padding64_dummy);        //7
            padding64_list.Add(padding64_dummy);        //8
            padding64_list.Add(padding64_10);           //9
            padding64_list.Add(padding64_11);           //10
            padding64_list.Add(padding64_dummy);        //11
            padding64_list.Add(padding64_dummy);        //12
            padding64_list.Add(padding64_14);           //13
            padding64_list.Add(padding64_15);           //14
            padding64_list.Add(padding64_dummy);        //15      
        }

        /// <summary>
        /// encoding "0"~"9" digit to fx-office
        /// </summary>
        /// <param name="src"></param>
        /// <returns></returns>
        public String Encode(String src) {
            // ASCIIEncoding turns any non-ASCII character into '?', which the digit check below
            // rejects. pbytes has one byte per char, so it shares indices with src.
            ASCIIEncoding ascii = new ASCIIEncoding();
            byte[] pbytes = ascii.GetBytes(src);
            int charLen, padding_bits, bitsLen;
            String plainBin;
            // 24 bits is one block of three input bytes, which becomes four output characters.
            int ConvertDataBit = 24;            //base64 -convert Data bits

            charLen = src.Length;
            bitsLen = charLen * 8;
            // Rounds the bit count up to the next multiple of 24. For 5 digits, bitsLen is 40 and
            // Ceiling(5/3) is 2, so 2 × 24 = 48, giving padding_bits 8 and pow2length 48. A length
            // that is a multiple of 3 gives 0, and an empty string gives 0 bits and returns an
            // empty result.
            padding_bits = (int) ( ConvertDataBit * Math.Ceiling((double)charLen / 3) - bitsLen);
            int pow2length = bitsLen + padding_bits;

            plainBin = "";
            for ( int i = 0 ; i<=charLen -1 ; i++){
                // 48–57 are the ASCII codes of '0'–'9'. Any other character aborts the call with
                // an exception before output is built.
                if (pbytes[i] < 48 | pbytes[i] > 57)
                {
                    throw new Exception("Plain Text can only be number 0-9");
                }

                // Each byte becomes exactly eight characters, e.g. '5' (53) becomes "00110101", so
                // plainBin holds 8 × charLen characters before padding.
                plainBin = plainBin + Convert.ToString(pbytes[i], 2).PadLeft(8, '0');
            }

            // Trailing '0' characters fill the padding bits, and the lookups below treat them as
            // ordinary bits.
            plainBin = plainBin.PadRight(pow2length, '0');
            debug.AppendLine("Padding length : " + padding_bits);
            debug.AppendLine("Binary of Plain Text (with padding) : ");
            debug.AppendLine(plainBin);
            debug.AppendLine("Binary of Plain Text Length : " + plainBin.Length);
            //will tell how to encode such as "" "=" "=="
            int i_count, table_index;
            string sixbitsBase;
            string newCipher = "";
           
            //trun plaintext to ciphertext
            i_count = 0;
            // table_index counts six-bit groups, so it also selects the table for each position.
            // Both loops below advance it in step with i_count.
            table_index = 0;
            // Only groups made entirely of real input bits are taken here. For 5 digits (bitsLen
            // 40), groups start at 0, 6, …, 30, giving six groups, and the loop stops with i_count
            // 36 and table_index 6. For 3 digits (24 bits), groups at 0, 6, 12 and 18 cover all
            // the input.
            while (i_count <= bitsLen - 6)
            {
                sixbitsBase = plainBin.Substring(i_count, 6);
                debug.AppendLine("Normal Encode Base64 Str " + i_count + " : " + sixbitsBase);
                // Scans the ten rows, and the first row whose pattern equals the group supplies
                // the output character. If no row matches, nothing is appended for this group and
                // the output is one character shorter.
                for (int i = 0; i <= 9; i++)
                {
                    if (sixbitsBase == normal64_list[table_index][i].Substring(0, 6))
                    {
                        // Only the row's last character is emitted, never its bit pattern.
                        newCipher = newCipher + normal64_list[table_index][i].Substring(normal64_list[table_index][i].Length - 1);
                        break;
                    }
                }
                i_count = i_count + 6;
                table_index++;
            }

            //padding the cipher text
            if (padding_bits != 0)
            {
                // This single group mixes the leftover real bits with padding zeros. It holds 2
                // real bits and 4 zeros when one byte is left over, or 4 real bits and 2 zeros
                // when two are. It is looked up in padding64_list at the same position index.
                sixbitsBase = plainBin.Substring(i_count, 6);
                debug.AppendLine("Padding Encode Base64 Str " + i_count + " : " + sixbitsBase);
                for (int i = 0; i <= 9; i++)
                {
                    if (sixbitsBase == padding64_list[table_index][i].Substring(0, 6))
                    {
                        newCipher = newCipher + padding64_list[table_index][i].Substring(padding64_list[table_index][i].Length - 1);
                        break;
                    }
                }

                i_count = i_count + 6;
                table_index++;

                //padding10 or 11 or ... to 16 with table_index+1
                while (i_count <= pow2length - 6)
                {
                    // Each remaining group is pure padding and becomes "=". For 5 digits, i_count
                    // is 42 after the padding group, so one more group up to 48 adds one "=" for 8
                    // characters in all. For 4 digits, two such groups remain and the text ends
                    // "==".
                    i_count = i_count + 6;
                    newCipher = newCipher + "=";
                }
            }

            // When every lookup matches, the result has four characters per 24-bit block, e.g. 1
            // digit gives 4 characters and 5 digits give 8.
            return newCipher;
        }

        /// <summary>
        /// Rebuilds the bit string from right to left. The character at 1-based position i is
        /// looked up by its last-character column in table i - 1. Its six-bit pattern is prepended
        /// to CipherText, so the bits end up in the original order.
        /// </summary>
        public String Decode(String src) {

            int src_length;
            String CipherText, CipherTextBin, Base64Str;
            bool last_index_processing = false;

            ASCIIEncoding ascii = new ASCIIEncoding();
            bool processing_end = false;
            // The buffer holds 13 bytes, and the largest input normal64_list can index, 16
            // characters, yields 96 bits, which is 12 bytes.
            byte[] bytPBinStr = new byte[13];
            CipherText = "";

            src_length = src.Length;

            //must be 4-string encoding,too,if not that
            int plaintext_bits = src_length * 6;
            // The length must be a multiple of four characters (24 bits). Eight characters give 48
            // bits and pass; six give 36 and throw before any lookup. An empty string passes this
            // check but throws below, because processing_end stays false.
            if ((plaintext_bits) % 24 != 0)
            {
                throw new Exception("Decode Error, cipher text bit length incoorect (" + plaintext_bits + ")"); 
            }

            //reverse the  cipher text
            string reverseText = src;
            
            // Walking backwards means each "=" is read before the character to its left, which is
            // how that character knows it needs a padding table. Inputs longer than 16 characters
            // make i - 1 exceed the last table index, and the List indexer throws.
            for (int i = src_length; i >= 1; i += -1)
            {
                processing_end = false;
                string str_1 = reverseText.Substring(i - 1, 1);

                if (str_1 == "=")
                {
                    // An "=" stands for six zero bits. It also marks the next character to the
                    // left as the padding group.
                    CipherText = "000000" + CipherText;
                    last_index_processing = true;
                    processing_end = true;
                }
                else if (!last_index_processing)
                {
                    // encode table normal naming is "normal64_n" , n from 1 to 16
                    // --> encode table address is zero base  (normal64_list[0])
                    // i = character base --> need to -1 as array zero index base
                    for (int j = 0; j <= 9; j++)
                    {
                        // Matches on the emitted character, so the first of the ten rows whose
                        // last character equals it is taken.
                        if (str_1 == normal64_list[i - 1][j].Substring(normal64_list[i - 1][j].Length - 1))
                        {
                            CipherText = normal64_list[i - 1][j].Substring(0, 6) + CipherText;
                            processing_end = true;
                            break;
                        }
                    }
                } 
                //padding=,== ...
                else if (last_index_processing) 
                {
                    for (int j = 0; j <= 9; j++)
                    {
                        // Uses the same position index Encode used for its padding group, so text
                        // produced by Encode lands on one of the real padding tables.
                        if (str_1 == padding64_list[i - 1][j].Substring(padding64_list[i - 1][j].Length - 1))
                        {
                            CipherText = padding64_list[i-1][j].Substring(0,6) + CipherText;
                            processing_end = true;
                            break;
                        }
                    }
                    // The flag is cleared after one character, since only the group directly left
                    // of the "=" run holds padding. Characters further left go back to
                    // normal64_list.
                    last_index_processing = false;
                }

                // A character found in no table ends the walk early. The check after the loop
                // turns that into an exception, so a partly rebuilt bit string is not converted.
                if (!processing_end)
                {
                    break;
                }
            }

            if (!processing_end)
            {
                throw new Exception("Cipher text decode error, table not found match");
            }

            debug.AppendLine("Cipher Text Bin Str = " + CipherText);

            // Cuts the bit string into plaintext_bits / 8 slices of eight characters from the
            // left, e.g. 8 characters give 48 bits and six bytes.
            for (int i = 0; i <= (int) ((double)plaintext_bits / 8) - 1; i++)
            {
                string c = CipherText.Substring(i * 8, 8);
                debug.AppendLine("Plain Text Byte " + i + " : " + c);
                bytPBinStr[i] = Convert.ToByte(c, 2);
            }

            return ascii.GetString(bytPBinStr);
        }
           

        /// <summary>
        /// The lists are public and mutable, so changing them or the arrays inside them changes
        /// what Encode and Decode produce for this instance.
        /// </summary>
        public List<string[]> normal64_list = new List<string[]>();
        public List<string[]> padding64_list = new List<string[]>();

        /// <summary>
        /// These fields are named handles to the tables, and Encode and Decode reach the tables
        /// only through the two lists above.
        /// </summary>
        public string[] normal64_1;
        public string[] normal64_2;
        public string[] normal64_3;
        public string[] normal64_4;
        public string[] normal64_5;
        public string[] normal64_6;
        public string[] normal64_7;
        public string[] normal64_8;
        public string[] normal64_9;
        public string[] normal64_10;
        public string[] normal64_11;
        public string[] normal64_12;
        public string[] normal64_13;
        public string[] normal64_14;
        public string[] normal64_15;
        public string[] normal64_16;
        /// <summary>
        /// The same array fills eight slots of padding64_list.
        /// </summary>
        public string[] padding64_dummy;
        public string[] padding64_2;
        public string[] padding64_3;
        public string[] padding64_6;
        public string[] padding64_7;
        public string[] padding64_10;
        public string[] padding64_11;
        public string[] padding64_14;
        public string[] padding64_15;

        /// <summary>
        /// Encode and Decode append trace lines here. Nothing in this class clears it, so it keeps
        /// growing over the instance's lifetime.
        /// </summary>
        public StringBuilder debug = new StringBuilder();

      
    }
}
