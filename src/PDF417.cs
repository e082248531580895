/*
 * Encodes PDF417 and truncated PDF417. The data bytes are compacted automatically (a run of 13 or
 * more digits in numeric compaction, runs of 5 or more text characters in text compaction, the rest
 * in byte compaction, a single byte amid text by the byte shift) unless escape sequences force a
 * compaction or add an ECI (GLI). The codewords are the length descriptor, the optional reader
 * initialisation codeword, the data, pads and the Reed-Solomon codewords over GF(929). Each row is
 * the start pattern, the left row indicator, the data columns, the right row indicator and the stop
 * pattern (truncated: one closing bar after the left indicator and data), in the row's cluster.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace JalvoRia.VBReport8.BarCode
{
    /// <summary>
    /// Summary description for PDF417.
    /// </summary>
    internal class PDF417 : BarCodeBase
    {
        /// <summary>
        /// These codeword values lie above the 0 to 899 data range. TEXT_LATCH also serves as the
        /// pad codeword that Encode writes after the data, BYTE_LATCH6 is used when a byte run is a
        /// multiple of 6 long, and READER_INIT goes first when PDFInitialSymbol is set.
        /// </summary>
        private const int TEXT_LATCH = 900, BYTE_LATCH = 901, NUMERIC_LATCH = 902, BYTE_SHIFT = 913, BYTE_LATCH6 = 924, READER_INIT = 921;
        // 圧縮モード (AUTO は自動で選ぶ部分)
        private const int AUTO = 0, TEXT = 1, NUMERIC = 2, BYTE = 3, ECI = 4;
        // テキスト圧縮のサブモード
        private const int ALPHA = 0, LOWER = 1, MIXED = 2, PUNCT = 3;
        /// <summary>
        /// START has 17 modules and STOP has 18. With the two 17-module row indicators they make
        /// the 69 modules that Layout adds to 17 per data column. A truncated row has START, the
        /// left indicator and one closing bar, which is 35.
        /// </summary>
        private const string START = "11111111010101000", STOP = "111111101000101001";

        /// <summary>
        /// The characters of the Mixed and Punctuation sub-modes, by value 0..24 (Mixed also 26
        /// space, Punctuation 25 to 28).
        /// </summary>
        private const string mixedChars = "0123456789&\r\t,:#-.$/+%*=^";
        /// <summary>
        /// The escaped backslash and quote are one character each, so IndexOf gives the value
        /// directly: ';' is 0, '@' is 3, the line feed is 15 and the apostrophe is 28.
        /// </summary>
        private const string punctChars = ";<>@[\\]_`~!\r\t,:\n-.$/\"|*()?{}'";

        /// <summary>
        /// The symbol character patterns of clusters 0, 3 and 6, codewords 0 to 928: 4 hex digits
        /// each, the 16 modules after the first (always a bar), first module in the highest bit.
        /// </summary>
        private static string[] patterns = new string[] {
            // cluster 0
            "D5C0EAF0F57CD4E0EA78F53EA8C0D470A8605040A8305020ADC0D6F0EB7CACE0D678EB3E58C0AC7058605DC0AEF0D77C5CE0AE78D73E5C70" +
            "AE3C5EF0AF7C5E78AF3E5F7CF5FAD2E0E978F4BEA4C0D270E93CA460D2384840A430D21C4820A4184810A6E0D378E9BE4CC0A670D33C4C60" +
            "A638D31E4C30A61C4EE0A778D3BE4E70A73C4E38A71E4F78A7BE4F3C4F1EA2C0D170E8BCA260D138E89E4440A230D11C4420A21844104408" +
            "46C0A370D1BC4660A338D19E4630A31C4618460C4770A3BC4738A39E471C47BCA160D0B8E85E4240A130D09C4220A118D08E4210A10C4208" +
            "A1064360A1B8D0DE4330A19C4318A18E430C4306A1DE438E4140A0B0D05C4120A098D04E4110A08C4108A086410441B04198418C40A0D02E" +
            "A04CA0464082CAE0E578F2BE94C0CA70E53C9460CA38E51E28409430282096E0CB78E5BE2CC09670CB3C2C6096382C302C182EE09778CBBE" +
            "2E70973C2E382E1C2F7897BE2F3C2FBEDAC0ED70F6BCDA60ED38F69EB440DA30ED1CB420DA18ED0EB410DA0C92C0C970E4BCB6C09260C938" +
            "E49EB660DB38ED9E6C4024209218C90E6C20B6186C1026C09370C9BC6EC026609338C99E6E60B738DB9E6E3026186E18277093BC6F702738" +
            "939E6F38B79E6F1C27BC6FBC279E6F9ED960ECB8F65EB240D930EC9CB220D918EC8EB210D90CB208B2049160C8B8E45EB3609130C89C6640" +
            "2220D99CC88E66202210910C6610B30C91062204236091B8C8DE67602330919C6730B39C918E6718230C230623B891DE67B8239C679C238E" +
            "678E67DEB140D8B0EC5CB120D898EC4EB110D88CB108D886B104B102214090B0C85C634021209098C84E6320B198D8CE6310210890866308" +
            "B186630421B090DC63B0219890CE6398B1CE638C2186638663DC63CEB0A0D858EC2EB090D84CB088D846B084B08220A09058C82E61A02090" +
            "904C6190B0CC9046618820846184208220D861D861CC61C6D82CD826B042902C204860C860C460C28AC0C570E2BC8A60C53814408A30C51C" +
            "14208A181410140816C08B70C5BC16608B38C59E16308B1C1618160C17708BBC17388B9E171C17BC179ECD60E6B8F35E9A40CD30E69C9A20" +
            "CD18E68E9A10CD0C9A08CD068960C4B8E25E9B608930C49C36401220CD9CC48E36209B18890C361012083608136089B8C4DE37601330CDDE" +
            "37309B9C898E3718130C370C13B889DE37B8139C379C138E13DE37DEDD40EEB0F75CDD20EE98F74EDD10EE8CDD08EE86DD049940CCB0E65C" +
            "BB409920EEDCE64EBB20DD98EECEBB109908CC86BB08DD869902114088B0C45C334011208898C44E774033209998CCCE7720BB98DDCE8886" +
            "7710330899867708110211B088DC33B0119888CE77B0339899CE7798BBCE1186338611DC33DC11CE77DC33CEDCA0EE58F72EDC90EE4CDC88" +
            "EE46DC84DC8298A0CC58E62EB9A09890EE6EB990DCCCCC46B9889884B9849882B98210A08858C42E31A01090884C73A0319098CC88467390" +
            "B9CC1084738831841082318210D8886E31D810CC73D831CC10C673CC31C610EE73EEDC50EE2CDC48EE26DC44DC429850CC2CB8D09848CC26" +
            "B8C8DC66B8C49842B8C21050882C30D01048882671D030C8986671C8B8E6104271C430C271C230EC71EC71E6EE16DC22CC16982498221028" +
            "306870E81022306285600A4085300A208518C28E0A10850C0A0885060B6085B8C2DE0B30859C0B18858E0B0C0B060BB885DE0B9C0B8E0BDE" +
            "8D40C6B0E35C8D20C6988D10C68C8D08C6868D04094084B0C25C1B400920C6DCC24E1B208D98C6CE1B10090884861B088D86090209B084DC" +
            "1BB0099884CE1B988DCE1B8C098609DC1BDC09CE1BCECEA0E758F3AECE90E74CCE88E746CE84CE828CA0C6589DA08C90C64C9D90CECCC646" +
            "9D888C849D848C829D8208A0845819A00890C66E3BA019908CCC84463B909DCC08843B8819840882198208D8846E19D808CC3BD819CC08C6" +
            "3BCC19C608EE19EE3BEEEF50F7ACEF48F7A6EF44EF42CE50E72CDED0EF6CE726DEC8EF66DEC4CE42DEC28C50C62C9CD08C48C626BDD09CC8" +
            "CE66BDC8DEE68C42BDC49CC2BDC20850842C18D00848842639D018C88C667BD039C89CE608427BC8BDE618C27BC4086C18EC086639EC18E6" +
            "7BEC39E67BE6EF28F796EF24EF22CE28E716DE68EF36DE64CE22DE628C28C6169C688C24BCE89C648C22BCE49C62BCE20828841618688C36" +
            "38E81864082279E838E4186279E438E279E2187679F6EF12DE34DE329C34BC74BC721834387478F478F205400520829805100508050405B0" +
            "0598058C058605DC05CE86A08690C34C8688C3468684868204A082580DA086D8824C0D9086CC0D8886C60D8404820D8204D8826E0DD886EE" +
            "0DCC04C60DC604EE0DEEC750C748C744C74286508ED0C76CC3268EC8C7668EC486428EC204500CD0044882261DD00CC804441DC80CC40442" +
            "1DC40CC2046C0CEC04661DEC0CE61DE6E7A8E7A4E7A2C728CF68E7B6CF64C722CF628628C3168E68C7369EE88E6486229EE48E629EE20428" +
            "82160C6886361CE80C6404223DE81CE40C623DE41CE204360C761CF63DF6F7D4F7D2E794EFB4E792EFB2C714CF34C712DF74CF32DF728614" +
            "8E3486129E748E32BEF4",
            // cluster 3
            "F560FAB8EA40F530FA9CEA20F518FA8EEA10F50CEA08F506EA04EB60F5B8FADED640EB30F59CD620EB18F58ED610EB0CD608EB06D604D760" +
            "EBB8F5DEAE40D730EB9CAE20D718EB8EAE10D70CAE08D706AE04AF60D7B8EBDE5E40AF30D79C5E20AF18D78E5E10AF0C5E08AF065F60AFB8" +
            "D7DE5F30AF9C5F18AF8E5F0C5FB8AFDE5F9C5F8EE940F4B0FA5CE920F498FA4EE910F48CE908F486E904E902D340E9B0F4DCD320E998F4CE" +
            "D310E98CD308E986D304D302A740D3B0E9DCA720D398E9CEA710D38CA708D386A704A7024F40A7B0D3DC4F20A798D3CE4F10A78C4F08A786" +
            "4F044FB0A7DC4F98A7CE4F8C4F864FDC4FCEE8A0F458FA2EE890F44CE888F446E884E882D1A0E8D8F46ED190E8CCD188E8C6D184D182A3A0" +
            "D1D8E8EEA390D1CCA388D1C6A384A38247A0A3D8D1EE4790A3CC4788A3C64784478247D8A3EE47CC47C647EEE850F42CE848F426E844E842" +
            "D0D0E86CD0C8E866D0C4D0C2A1D0D0ECA1C8D0E6A1C4A1C243D0A1EC43C8A1E643C443C243EC43E6E828F416E824E822D068E836D064D062" +
            "A0E8D076A0E4A0E241E8A0F641E441E2E814E812D034D032A074A072E540F2B0F95CE520F298F94EE510F28CE508F286E504E502CB40E5B0" +
            "F2DCCB20E598F2CECB10E58CCB08E586CB04CB029740CBB0E5DC9720CB98E5CE9710CB8C9708CB86970497022F4097B0CBDC2F209798CBCE" +
            "2F10978C2F0897862F042FB097DC2F9897CE2F8C2F862FDC2FCEF6A0FB586BF0F690FB4C69F8F688FB4668FCF684F682E4A0F258F92EEDA0" +
            "E490FB6EED90F6CCF246ED88E484ED84E482ED82C9A0E4D8F26EDBA0C990E4CCDB90EDCCE4C6DB88C984DB84C982DB8293A0C9D8E4EEB7A0" +
            "9390C9CCB790DBCCC9C6B7889384B7849382B78227A093D8C9EE6FA0279093CC6F90B7CC93C66F8827846F84278227D893EE6FD827CC6FCC" +
            "27C66FC627EEF650FB2C65F8F648FB2664FCF644647EF642E450F22CECD0E448F226ECC8F666ECC4E442ECC2C8D0E46CD9D0C8C8E466D9C8" +
            "ECE6D9C4C8C2D9C291D0C8ECB3D091C8C8E6B3C8D9E6B3C491C2B3C223D091EC67D023C891E667C8B3E667C423C267C223EC67EC23E667E6" +
            "F628FB1662FCF624627EF622E428F216EC68F636EC64E422EC62C868E436D8E8C864D8E4C862D8E290E8C876B1E8D8F6B1E490E2B1E221E8" +
            "90F663E821E463E421E263E221F663F6F614617EF612E414EC34E412EC32C834D874C832D8729074B0F49072B0F220F461F420F261F2F60A" +
            "E40AEC1AC81AD83A903AB07AE2A0F158F8AEE290F14CE288F146E284E282C5A0E2D8F16EC590E2CCC588E2C6C584C5828BA0C5D8E2EE8B90" +
            "C5CC8B88C5C68B848B8217A08BD8C5EE17908BCC17888BC61784178217D88BEE17CC17C617EEF350F9AC35F8F348F9A634FCF344347EF342" +
            "E250F12CE6D0E248F126E6C8F366E6C4E242E6C2C4D0E26CCDD0C4C8E266CDC8E6E6CDC4C4C2CDC289D0C4EC9BD089C8C4E69BC8CDE69BC4" +
            "89C29BC213D089EC37D013C889E637C89BE637C413C237C213EC37EC13E637E6FBA875F0BAFCFBA474F8BA7EFBA2747C743EF328F99632FC" +
            "F768FBB676FC327EF764F322767EF762E228F116E668E224EEE8F776E222EEE4E662EEE2C468E236CCE8C464DDE8CCE4C462DDE4CCE2DDE2" +
            "88E8C47699E888E4BBE899E488E2BBE499E2BBE211E888F633E811E477E833E411E277E433E277E211F633F6FB9472F8B97EFB92727C723E" +
            "F314317EF734F312737EF732E214E634E212EE74E632EE72C434CC74C432DCF4CC72DCF2887498F48872B9F498F2B9F210F431F410F273F4" +
            "31F273F2FB8A717C713EF30AF71AE20AE61AEE3AC41ACC3ADC7A883A987AB8FA107A30FA71FA70BEE150F0ACE148F0A6E144E142C2D0E16C" +
            "C2C8E166C2C4C2C285D0C2EC85C8C2E685C485C20BD085EC0BC885E60BC40BC20BEC0BE6F1A8F8D61AFCF1A41A7EF1A2E128F096E368E124" +
            "E364E122E362C268E136C6E8C264C6E4C262C6E284E8C2768DE884E48DE484E28DE209E884F61BE809E41BE409E21BE209F61BF6F9D43AF8" +
            "9D7EF9D23A7C3A3EF194197EF3B4F1923B7EF3B2E114E334E112E774E332E772C234C674C232CEF4C672CEF284748CF484729DF48CF29DF2" +
            "08F419F408F23BF419F23BF27AF0BD7C7A78BD3E7A3C7A1EF9CA397CFBDA7B7C393E7B3EF18AF39AF7BAE10AE31AE73AEF7AC21AC63ACE7A" +
            "DEFA843A8C7A9CFABDFA087A18FA39FA7978BCBE793C791E38BE79BE78BC789E785EE0A8E0A4E0A2C168E0B6C164C16282E8C17682E482E2" +
            "05E882F605E405E205F6F0D40D7EF0D2E094E1B4E092E1B2C134C374C132C372827486F4827286F204F40DF404F20DF2F8EA1D7C1D3EF0CA" +
            "F1DAE08AE19AE3BAC11AC33AC77A823A867A8EFA047A0CFA1DFA3D789EBE3D3C3D1E1CBE3DBE7D70BEBC7D38BE9E7D1C7D0E3CBC7DBC3C9E" +
            "7D9E7CB8BE5E7C9C7C8E3C5E7CDE7C5C7C4E7C2EC0B4C0B28174817202F402F2E0DAC09AC1BA813A837A027A06FA0EBE1EBC1E9E3EB89F5E" +
            "3E9C3E8E1E5E3EDE7EB0BF5C7E98BF4E7E8C7E863E5C7EDC3E4E7ECE7E58BF2E7E4C7E463E2E7E6E7E2C7E260F5E1F5C1F4E3F589FAE3F4C" +
            "3F461F2E3F6E3F2C3F26",
            // cluster 6
            "ABE0D5F853C0A9F0D4FC51E0A8F8D47E50F0A87C5078FAD05BE0ADF8FAC859F0ACFCFAC458F8AC7EFAC2587CF5D0FAEC5DF8F5C8FAE65CFC" +
            "F5C45C7EF5C2EBD0F5ECEBC8F5E6EBC4EBC2D7D0EBECD7C8EBE6D7C4D7C2AFD0D7ECAFC8D7E6AFC44BC0A5F0D2FC49E0A4F8D27E48F0A47C" +
            "4878A43E483CFA684DF0A6FCFA644CF8A67EFA624C7C4C3EF4E8FA764EFCF4E44E7EF4E2E9E8F4F6E9E4E9E2D3E8E9F6D3E4D3E2A7E8D3F6" +
            "A7E4A7E245E0A2F8D17E44F0A27C4478A23E443C441EFA3446F8A37EFA32467C463EF474477EF472E8F4E8F2D1F4D1F2A3F4A3F242F0A17C" +
            "4278A13E423C421EFA1A437C433EF43AE87AD0FA4178A0BE413C411E41BE40BC409E2BC095F0CAFC29E094F8CA7E28F0947C2878943E283C" +
            "F9682DF096FCF9642CF8967EF9622C7C2C3EF2E8F9762EFCF2E42E7EF2E2E5E8F2F6E5E4E5E2CBE8E5F6CBE4CBE297E8CBF697E497E2B5E0" +
            "DAF8ED7E69C0B4F0DA7C68E0B478DA3E6870B43C6838B41E681C25E092F8C97E6DE024F0927C6CF0B67C923E6C78243C6C3C241E6C1EF934" +
            "26F8937EFB74F9326EF8267CFB726E7C263E6E3EF274277EF6F4F2726F7EF6F2E4F4EDF4E4F2EDF2C9F4DBF4C9F2DBF293F493F265C0B2F0" +
            "D97C64E0B278D93E6470B23C6438B21E641C640E22F0917C66F02278913E6678B33E663C221E661EF91A237CFB3A677C233E673EF23AF67A" +
            "E47AECFAC8FAD9FA91FA62E0B178D8BE6270B13C6238B11E621C620E217890BE6378213C633C211E631E21BE63BE6170B0BC6138B09E611C" +
            "610E20BC61BC209E619E60B8B05E609C608E205E60DE605C604E15E08AF8C57E14F08A7C14788A3E143C141EF8B416F88B7EF8B2167C163E" +
            "F174177EF172E2F4E2F2C5F4C5F28BF48BF235C09AF0CD7C34E09A78CD3E34709A3C34389A1E341C340E12F0897C36F01278893E36789B3E" +
            "363C121E361EF89A137CF9BA377C133E373EF13AF37AE27AE6FAC4FACDFA89FABAE0DD78EEBE74C0BA70DD3C7460BA38DD1E7430BA1C7418" +
            "BA0E740C32E09978CCBE76E03270993C7670BB3C991E7638321C761C320E760E117888BE3378113C7778333C111E773C331E771E11BE33BE" +
            "77BE72C0B970DCBC7260B938DC9E7230B91C7218B90E720C7206317098BC73703138989E7338B99E731C310E730E10BC31BC109E73BC319E" +
            "739E7160B8B8DC5E7130B89C7118B88E710C710630B8985E71B8309C719C308E718E105E30DE71DE70B0B85C7098B84E708C7086305C70DC" +
            "304E70CE7058B82E704C7046302E706E702C70260AF0857C0A78853E0A3C0A1E0B7C0B3EF0BAE17AC2FA85FA1AE08D78C6BE1A708D3C1A38" +
            "8D1E1A1C1A0E097884BE1B78093C1B3C091E1B1E09BE1BBE3AC09D70CEBC3A609D38CE9E3A309D1C3A189D0E3A0C3A0619708CBC3B701938" +
            "8C9E3B38191C3B1C190E3B0E08BC19BC089E3BBC199E3B9EBD60DEB8EF5E7A40BD30DE9C7A20BD18DE8E7A10BD0C7A08BD067A0439609CB8" +
            "CE5E7B6039309C9C7B30BD9C9C8E7B18390C7B0C39067B0618B88C5E39B8189C7BB8399C188E7B9C398E7B8E085E18DE39DE7BDE7940BCB0" +
            "DE5C7920BC98DE4E7910BC8C7908BC867904790238B09C5C79B038989C4E7998BCCE798C38867986185C38DC184E79DC38CE79CE78A0BC58" +
            "DE2E7890BC4C7888BC467884788238589C2E78D8384C78CC384678C6182E386E78EE7850BC2C7848BC2678447842382C786C382678667828" +
            "BC167824782238167836057882BE053C051E05BE0D7086BC0D38869E0D1C0D0E04BC0DBC049E0D9E1D608EB8C75E1D308E9C1D188E8E1D0C" +
            "1D060CB8865E1DB80C9C1D9C0C8E1D8E045E0CDE1DDE3D409EB0CF5C3D209E98CF4E3D109E8C3D089E863D043D021CB08E5C3DB01C988E4E" +
            "3D989ECE3D8C1C863D860C5C1CDC0C4E3DDC1CCE3DCEBEA0DF58EFAEBE90DF4CBE88DF46BE84BE823CA09E58CF2E7DA03C909E4C7D90BECC" +
            "9E467D883C847D843C827D821C588E2E3CD81C4C7DD83CCC1C467DCC3CC67DC60C2E1C6E3CEE7DEEBE50DF2CBE48DF26BE44BE423C509E2C" +
            "7CD03C489E267CC8BE667CC43C427CC21C2C3C6C1C267CEC3C667CE6BE28DF16BE24BE223C289E167C683C247C643C227C621C163C367C76" +
            "BE14BE123C147C343C127C3202BC029E06B8835E069C068E025E06DE0EB0875C0E98874E0E8C0E86065C0EDC064E0ECE1EA08F58C7AE1E90" +
            "8F4C1E888F461E841E820E58872E1ED88F6E1ECC0E461EC6062E0E6E1EEE9F50CFAC9F48CFA69F449F421E508F2C3ED09F6C8F263EC81E44" +
            "3EC41E423EC20E2C1E6C0E263EEC1E663EE6DFA8EFD6DFA4DFA29F28CF96BF689F24BF649F22BF621E288F163E681E247EE83E641E227EE4" +
            "3E627EE20E161E363E767EF6DF94DF929F14BF349F12BF321E143E341E127E743E327E72DF8A9F0ABF1A1E0A3E1A7E3A035C034E075883AE" +
            "074C0746032E076E0F5087AC0F4887A60F440F42072C0F6C07260F668FA8C7D68FA48FA20F2887961F688FB61F640F221F6207160F361F76" +
            "CFD4CFD28F949FB48F929FB20F141F340F123F741F323F72CFCA8F8A9F9A0F0A1F1A3F3A03AC03A607A883D607A407A2039607B687D487D2" +
            "07940FB407920FB2C7EA"
        };

        /// <summary>
        /// 入力の一部: 圧縮モードとそのバイト、または ECI の番号
        /// </summary>
        private class Part
        {
            /// <summary>
            /// AUTO, TEXT, NUMERIC or BYTE for a data part; ECI for a part that carries only
            /// Number.
            /// </summary>
            public int Mode;
            /// <summary>
            /// The input bytes of a data part with the escape pairs removed; a doubled escape byte
            /// is kept as one literal byte.
            /// </summary>
            public List<byte> Data = new List<byte>();
            /// <summary>
            /// The ECI number, 0 to 811799, which Compact reads only for ECI parts.
            /// </summary>
            public int Number;

            public Part(int mode)
            {
                Mode = mode;
            }
        }

        /// <summary>
        /// rows and columns are chosen by Dimensions and level by Encode; RowModules and Layout
        /// read them after Encode.
        /// </summary>
        private int rows;
        private int columns;
        /// <summary>
        /// The error correction level: the symbol gets 2^(level+1) error correction codewords, and
        /// RowModules also writes the level into the row indicators.
        /// </summary>
        private int level;
        /// <summary>
        /// The whole symbol as rows * columns codewords in row-major order: the length descriptor,
        /// the data, the pads, then error correction.
        /// </summary>
        private int[] codewords;

        public PDF417(BarCodeProperties barCodeProp)
            : base(barCodeProp)
        {
        }

        /// <summary>
        /// Sets the data bytes and makes the symbol.
        /// </summary>
        public byte[] Value
        {
            set
            {
                // Cleared first so that an earlier error does not outlive a new value; any
                // exception thrown while encoding becomes ErrorNo.Value.
                errorNo = ErrorNo.NoError;
                try
                {
                    errorNo = Encode(value);
                }
                catch
                {
                    errorNo = ErrorNo.Value;
                }
                // Only a non-empty value is stored, decoded with Encoding.Default; a null or empty
                // value leaves InternalValue as it was.
                if (value != null && value.Length > 0)
                    barCodeProp.InternalValue = System.Text.Encoding.Default.GetString(value);
            }
        }

        private ErrorNo Encode(byte[] value)
        {
            // An empty input returns before anything changes, so codewords and patternSize keep
            // the previous symbol.
            if (value == null || value.Length == 0)
                return ErrorNo.PDFSourceIsEmpty;
            List<Part> parts = new List<Part>();
            ErrorNo parsed = Parse(value, parts);
            if (parsed != ErrorNo.NoError)
                return parsed;
            List<int> data = new List<int>();
            Compact(parts, data);
            // Input made only of mode escapes leaves every part empty, so no codewords are
            // produced.
            if (data.Count == 0)
                return ErrorNo.PDFSourceIsEmpty;
            // Inserted ahead of the data so that it sits right after the length descriptor and is
            // counted in it.
            if (barCodeProp.PDFInitialSymbol)
                data.Insert(0, READER_INIT);

            // 長さ記述子を含むデータの数
            int n = data.Count + 1;
            // n includes the length descriptor. With PDFLevel 0 the level follows n: n = 40 gives
            // level 2, 41 gives level 3, and 864 gives level 6.
            level = barCodeProp.PDFLevel;
            if (level == 0)
                level = n <= 40 ? 2 : n <= 160 ? 3 : n <= 320 ? 4 : n <= 863 ? 5 : 6;
            // 2 << level is 2^(level+1) error correction codewords, so level 2 gives 8 and level 5
            // gives 64. Together with the data they may not pass 928.
            int k = 2 << level;
            if (n + k > 928)
                return ErrorNo.PDFSourceIsLarge;
            // Dimensions fails when no shape fits. That is reported as too much data when rows and
            // columns were both automatic, and as a symbol overflow when either one was fixed.
            if (!Dimensions(n + k))
                return barCodeProp.PDFColumn == 0 && barCodeProp.PDFRow == 0 ? ErrorNo.PDFSourceIsLarge : ErrorNo.PDFSymbolOver;

            // 長さ記述子、データ、埋め草、誤り訂正
            int total = rows * columns;
            // total can exceed n + k because rows round up. For example, n = 10 and k = 8 in 2
            // columns by 10 rows leaves codewords 10 and 11 for pads.
            codewords = new int[total];
            // The length descriptor counts itself, the data and the pads, but not the error
            // correction; in the example above it is 12.
            codewords[0] = total - k;
            data.CopyTo(codewords, 1);
            for (int i = n; i < total - k; i++) codewords[i] = TEXT_LATCH;
            // The error correction is computed over codewords 0 to total - k - 1 and fills the
            // last k places.
            int[] ecc = ErrorCorrection(codewords, total - k, k);
            Array.Copy(ecc, 0, codewords, total - k, k);
            // A nonzero patternSize tells CalcBarCodeSize that a symbol exists; an encoding that
            // returns an error earlier leaves it unchanged.
            patternSize = total;
            return ErrorNo.NoError;
        }

        /// <summary>
        /// Rows and columns for count codewords: PDFColumn and PDFRow when given, else the
        /// columns that make the symbol closest to three times as wide as high.
        /// </summary>
        private bool Dimensions(int count)
        {
            int bestColumns = 0, bestRows = 0;
            double bestScore = double.MaxValue;
            // Tries 1 to 30 data columns and keeps the best; the strict < below keeps the fewer
            // columns on a tie.
            for (int c = 1; c <= 30; c++)
            {
                if (barCodeProp.PDFColumn != 0 && c != barCodeProp.PDFColumn) continue;
                // Rows are PDFRow when it is set; otherwise they are count divided by c, rounded
                // up and at least 3. For example, count 20 with c = 3 gives 7.
                int r = barCodeProp.PDFRow != 0 ? barCodeProp.PDFRow : Math.Max(3, (count + c - 1) / c);
                // A shape must hold count codewords, have at most 90 rows and no more than 928
                // cells. When PDFRow and PDFColumn are both set, only that one shape is tried.
                if (r * c < count || r > 90 || r * c > 928) continue;
                // This is the width in modules over the height in modules, with a row PDFRatio
                // modules high. With PDFRatio 3 and count 20, c = 1 gives 86/60, c = 2 gives
                // 103/30 and c = 3 gives 120/21, so 2 columns by 10 rows is closest to 3.
                double ratio = (17.0 * c + 69) / (r * barCodeProp.PDFRatio);
                double score = Math.Abs(ratio - 3.0);
                if (score < bestScore)
                {
                    bestScore = score;
                    bestColumns = c;
                    bestRows = r;
                }
            }
            columns = bestColumns;
            rows = bestRows;
            // Zero columns means no shape fitted, and Encode then reports an error.
            return columns > 0;
        }

        #region データの解析

        /// <summary>
        /// Splits the bytes at the escape sequences (when QREscapeCode is not 0) into forced and
        /// AUTO parts and ECI numbers; unknown escapes are skipped.
        /// </summary>
        private ErrorNo Parse(byte[] value, List<Part> parts)
        {
            // An escape code of 0 turns escape handling off, so every byte is data.
            byte esc = barCodeProp.QREscapeCode;
            // Data before the first mode escape is compacted automatically. No escape letter
            // selects AUTO, so once a mode is forced it lasts until the next mode escape.
            Part current = new Part(AUTO);
            parts.Add(current);
            for (int i = 0; i < value.Length; i++)
            {
                byte b = value[i];
                if (esc == 0 || b != esc)
                {
                    current.Data.Add(b);
                    continue;
                }
                // An escape as the last byte has nothing after it and is dropped.
                if (i == value.Length - 1)
                    break;
                char c = (char)value[++i];
                // N forces numeric, A forces text, and B or 8 force byte compaction; any other
                // letter gives -1.
                int mode = c == 'N' ? NUMERIC : c == 'A' ? TEXT : c == 'B' || c == '8' ? BYTE : -1;
                // A doubled escape byte puts the escape byte itself into the data.
                if (c == (char)esc)
                {
                    current.Data.Add(esc);
                }
                else if (mode >= 0)
                {
                    // A forced mode starts a new part, and the old part keeps the bytes read so
                    // far.
                    current = new Part(mode);
                    parts.Add(current);
                }
                else if (c == 'X' || c == 'Y' || c == 'Z')
                {
                    // X, Y and Z all read a GLI number from the bytes after the letter. A negative
                    // result or one above 811799 stops the parse with PDFGLIValue.
                    int number = EscapeNumber(value, i + 1);
                    if (number < 0 || number > 811799)
                        return ErrorNo.PDFGLIValue;
                    // Skips the six bytes that the number takes; the loop's own increment then
                    // moves past the last of them.
                    i += 6;
                    parts.Add(new Part(ECI) { Number = number });
                    // The ECI part goes between two data parts, and the part after it keeps the
                    // mode in force, so data on both sides of an ECI is compacted the same way.
                    current = new Part(current.Mode);
                    parts.Add(current);
                }
            }
            // Forced parts are checked only after parsing ends. Numeric parts may hold only
            // digits, and text parts only characters found in one of the four text sub-modes; byte
            // and AUTO parts accept any byte.
            foreach (Part part in parts)
            {
                foreach (byte b in part.Data)
                {
                    if (part.Mode == NUMERIC && Tools.isdigit(b) == 0)
                        return ErrorNo.PDFNumChar;
                    if (part.Mode == TEXT && TextValues(b, ALPHA) == null)
                        return ErrorNo.PDFTextChar;
                }
            }
            return ErrorNo.NoError;
        }

        #endregion

        #region 圧縮

        /// <summary>
        /// Compaction state shared by Compact, Numeric, Bytes and Text. It records the mode the
        /// codewords so far leave a reader in and the current text sub-mode, so Text latches only
        /// when needed.
        /// </summary>
        private int mode;
        private int submode;
        // テキストを埋めた 29 (PS) がまだ次の値にかかる (ECI を越えて残り、913 が使い切る)
        private bool padded;

        /// <summary>
        /// Writes the data codewords of every part, in the compaction it forces or the one that
        /// suits each run of an AUTO part.
        /// </summary>
        private void Compact(List<Part> parts, List<int> data)
        {
            // Starts in text compaction and the Alpha sub-mode, the state a PDF417 reader begins
            // in, so leading text needs no 900 unless padded is still set.
            mode = TEXT;
            submode = ALPHA;
            foreach (Part part in parts)
            {
                List<byte> d = part.Data;
                switch (part.Mode)
                {
                    case ECI:
                        // ECI numbers below 900 take one value after 927. Those below 810900 take
                        // two values after 926, so 1000 gives 926, 0, 100. The rest take one value
                        // after 925, so 811799 gives 925, 899. mode and submode stay unchanged.
                        if (part.Number < 900)
                            data.AddRange(new[] { 927, part.Number });
                        else if (part.Number < 810900)
                            data.AddRange(new[] { 926, part.Number / 900 - 1, part.Number % 900 });
                        else
                            data.AddRange(new[] { 925, part.Number - 810900 });
                        break;
                    case NUMERIC:
                        // A forced part is compacted whole in its mode, without looking at its
                        // content.
                        Numeric(d, 0, d.Count, data);
                        break;
                    case TEXT:
                        Text(d, 0, d.Count, data);
                        break;
                    case BYTE:
                        Bytes(d, 0, d.Count, data);
                        break;
                    default:
                        // AUTO parts are cut into runs: 13 or more digits go to numeric, 5 or more
                        // text characters go to text, and the rest go to byte. For example, ABCDE
                        // followed by 14 digits gives a text run of 5 and then a numeric run of
                        // 14, since TextRun stops where 13 digits begin.
                        for (int p = 0; p < d.Count; )
                        {
                            int digits = Digits(d, p);
                            if (digits >= 13)
                            {
                                Numeric(d, p, digits, data);
                                p += digits;
                                continue;
                            }
                            int text = TextRun(d, p);
                            // A shorter text run is still taken as text when it is the whole part,
                            // such as a part holding only AB.
                            if (text >= 5 || (text > 0 && p + text == d.Count && p == 0))
                            {
                                Text(d, p, text, data);
                                p += text;
                                continue;
                            }
                            // A byte run extends until a position where 13 digits or 5 text
                            // characters begin, or until the part ends.
                            int bytes = 1;
                            while (p + bytes < d.Count && Digits(d, p + bytes) < 13 && TextRun(d, p + bytes) < 5) bytes++;
                            // A single byte in text compaction is written as shift 913 followed by
                            // its raw value, so mode stays TEXT. For example, 0x80 between two
                            // text runs costs two codewords.
                            if (bytes == 1 && mode == TEXT)
                            {
                                data.AddRange(new[] { BYTE_SHIFT, (int)d[p] });
                                padded = false;
                            }
                            else
                                Bytes(d, p, bytes, data);
                            p += bytes;
                        }
                        break;
                }
            }
        }

        private static int Digits(List<byte> d, int p)
        {
            int n = 0;
            while (p + n < d.Count && Tools.isdigit(d[p + n]) != 0) n++;
            return n;
        }

        /// <summary>
        /// Text characters from p, up to a run of 13 digits.
        /// </summary>
        private static int TextRun(List<byte> d, int p)
        {
            // Stops at a byte that no text sub-mode holds, or where a run of 13 digits begins,
            // which Compact sends to numeric instead.
            int n = 0;
            while (p + n < d.Count && TextValues(d[p + n], ALPHA) != null && Digits(d, p + n) < 13) n++;
            return n;
        }

        /// <summary>
        /// Numeric compaction: groups of 44 digits with a leading 1, in base 900.
        /// </summary>
        private void Numeric(List<byte> d, int start, int count, List<int> data)
        {
            if (count == 0) return;
            // Writes 902 on each call that has digits, even right after another numeric run, and
            // leaves the reader in numeric mode.
            data.Add(NUMERIC_LATCH);
            mode = NUMERIC;
            for (int g = start; g < start + count; g += 44)
            {
                // The leading 1 keeps leading zeros: 007 becomes 1007, which is written as 1, 107
                // (1 * 900 + 107), most significant first.
                System.Numerics.BigInteger v = 1;
                for (int i = g; i < Math.Min(g + 44, start + count); i++) v = v * 10 + (d[i] - '0');
                List<int> group = new List<int>();
                while (v > 0)
                {
                    group.Insert(0, (int)(v % 900));
                    v /= 900;
                }
                data.AddRange(group);
            }
        }

        /// <summary>
        /// Byte compaction: 6 bytes to 5 codewords in base 900, leftover bytes one codeword each.
        /// </summary>
        private void Bytes(List<byte> d, int start, int count, List<int> data)
        {
            if (count == 0) return;
            // Uses 924 when the run is a whole number of 6-byte groups and 901 otherwise. For
            // example, 8 bytes give 901, then five codewords for the first six bytes, then the two
            // bytes left over.
            data.Add(count % 6 == 0 ? BYTE_LATCH6 : BYTE_LATCH);
            mode = BYTE;
            int i = start;
            for (; i + 6 <= start + count; i += 6)
            {
                long v = 0;
                // Six bytes make a 48-bit value, which is below 900^5, so five base-900 digits
                // hold it; they are stored from the last position back, most significant first.
                for (int j = 0; j < 6; j++) v = v << 8 | d[i + j];
                int[] group = new int[5];
                for (int j = 4; j >= 0; j--, v /= 900) group[j] = (int)(v % 900);
                data.AddRange(group);
            }
            // Leftover bytes are written as codewords of their own, with values 0 to 255.
            for (; i < start + count; i++) data.Add(d[i]);
        }

        /// <summary>
        /// The values that write byte b from the sub-mode, and the sub-mode after it (last
        /// element); null when text compaction cannot take b.
        /// </summary>
        private static int[] TextValues(byte b, int from)
        {
            char c = (char)b;
            // These are the values in each sub-mode, or -1 where the character is absent. Space is
            // 26 in Alpha, Lower and Mixed, and has no Punctuation value.
            int alpha = c >= 'A' && c <= 'Z' ? c - 'A' : c == ' ' ? 26 : -1;
            int lower = c >= 'a' && c <= 'z' ? c - 'a' : c == ' ' ? 26 : -1;
            int mixed = c == ' ' ? 26 : mixedChars.IndexOf(c);
            int punct = punctChars.IndexOf(c);
            int[] here = { alpha, lower, mixed, punct };
            // If the current sub-mode holds the character, no switch is needed; for example, a
            // space in Alpha gives 26 and the sub-mode stays Alpha.
            if (here[from] >= 0 && !(from == PUNCT && c == ' '))
                return new[] { here[from], from };
            // ラッチ: A->L 27; A->M 28; L->A 28,28; L->M 28; M->A 28; M->L 27; P->A 29
            if (alpha >= 0)
                return from == LOWER ? new[] { 28, 28, alpha, ALPHA } : from == MIXED ? new[] { 28, alpha, ALPHA } : from == PUNCT ? new[] { 29, alpha, ALPHA } : null;
            // A lower-case letter from Alpha or Mixed takes one latch value before it; for
            // example, b from Alpha gives 27, 1 and the sub-mode becomes Lower.
            if (lower >= 0)
                return from == ALPHA ? new[] { 27, lower, LOWER } : from == MIXED ? new[] { 27, lower, LOWER } : new[] { 29, 27, lower, LOWER };
            // A digit or other Mixed character latches to Mixed with 28, so 5 from Alpha gives 28,
            // 5. An upper-case letter after it latches back with another 28.
            if (mixed >= 0)
                return from == PUNCT ? new[] { 29, 28, mixed, MIXED } : new[] { 28, mixed, MIXED };
            // Punctuation only shifts with 29 for one character and keeps the sub-mode; for
            // example, @ from Alpha gives 29, 3 and stays Alpha.
            if (punct >= 0)
                return new[] { 29, punct, from };   // PS: 1 文字だけ
            // A byte in no sub-mode, such as 0x80, cannot be text; Parse and TextRun test for this
            // null.
            return null;
        }

        /// <summary>
        /// Text compaction: two values per codeword, an odd count padded with 29; text after a
        /// pad that nothing used up latches to text again, so that the shift reaches no character.
        /// </summary>
        private void Text(List<byte> d, int start, int count, List<int> data)
        {
            if (count == 0) return;
            // Latches with 900 when another compaction was in force or a pad 29 from the last text
            // run is still pending; the latch puts the reader back in Alpha.
            if (mode != TEXT || padded)
            {
                data.Add(TEXT_LATCH);
                submode = ALPHA;
            }
            mode = TEXT;
            List<int> values = new List<int>();
            for (int i = start; i < start + count; i++)
            {
                // Each character's values depend on the sub-mode left by the character before it.
                // That sub-mode carries over to the next call unless that call latches.
                int[] v = TextValues(d[i], submode);
                for (int j = 0; j < v.Length - 1; j++) values.Add(v[j]);
                submode = v[v.Length - 1];
            }
            // An odd number of values is made even with 29; for example, Ab from Alpha gives 0,
            // 27, 1 and then the pad 29.
            padded = values.Count % 2 != 0;
            if (padded) values.Add(29);
            // Each pair of values forms one codeword, the first times 30 plus the second, so the
            // example gives 27 and 59.
            for (int i = 0; i < values.Count; i += 2) data.Add(values[i] * 30 + values[i + 1]);
        }

        #endregion

        /// <summary>
        /// Reed-Solomon codewords over GF(929) with generator (x - 3)(x - 3^2)...(x - 3^k).
        /// </summary>
        private static int[] ErrorCorrection(int[] data, int n, int k)
        {
            // 生成多項式の係数 (x^0 から)
            int[] g = new int[k + 1];
            // g starts as 1 and is multiplied by (x - 3^i) for i = 1 to k; 929 - root stands for
            // -root mod 929.
            g[0] = 1;
            int root = 1;
            for (int i = 1; i <= k; i++)
            {
                root = root * 3 % 929;
                // j counts down so that g[j - 1] still holds the old coefficient when g[j] is
                // updated. For k = 2 this gives 27, 917, 1, which is x^2 - 12x + 27 = (x - 3)(x -
                // 9).
                for (int j = i; j >= 0; j--)
                    g[j] = ((j > 0 ? g[j - 1] : 0) + (929 - root) * g[j]) % 929;
            }
            int[] e = new int[k];
            // Divides the data by g with a k-stage register. t is the data codeword plus the
            // highest register term, and each stage subtracts t * g[j] from the stage below it.
            // All products stay below 929 * 929, within int.
            for (int i = 0; i < n; i++)
            {
                int t = (data[i] + e[k - 1]) % 929;
                for (int j = k - 1; j >= 1; j--)
                    e[j] = (e[j - 1] + 929 - t * g[j] % 929) % 929;
                e[0] = (929 - t * g[0] % 929) % 929;
            }
            int[] result = new int[k];
            // Complementing each register term mod 929 and reading from the highest stage down
            // gives the k codewords placed after the data.
            for (int j = 0; j < k; j++)
                result[j] = (929 - e[k - 1 - j]) % 929;
            return result;
        }

        #region 描画

        /// <summary>
        /// The modules of one row, 1 = bar.
        /// </summary>
        private string RowModules(int r)
        {
            // Rows cycle through clusters 0, 3 and 6, stored as patterns[0], [1] and [2], so row 4
            // uses cluster 3.
            int cluster = r % 3;
            // Indicator values start at 30 times the row's group of three, and each cluster puts a
            // different pair of rows, columns and level into its indicators. For example, with
            // rows 10, columns 2 and level 2, row 4 has left 30 + 6 + 0 = 36 and right 30 + 3 =
            // 33.
            int b = 30 * (r / 3);
            int left, right;
            if (cluster == 0)
            {
                left = b + (rows - 1) / 3;
                right = b + columns - 1;
            }
            else if (cluster == 1)
            {
                left = b + 3 * level + (rows - 1) % 3;
                right = b + (rows - 1) / 3;
            }
            else
            {
                left = b + columns - 1;
                right = b + 3 * level + (rows - 1) % 3;
            }
            System.Text.StringBuilder row = new System.Text.StringBuilder(START);
            row.Append(Pattern(cluster, left));
            // Row r's data columns are codewords r * columns through r * columns + columns - 1.
            for (int c = 0; c < columns; c++) row.Append(Pattern(cluster, codewords[r * columns + c]));
            // A truncated row ends with a single bar after the data, with no right indicator and
            // no stop pattern.
            if (barCodeProp.PDFModel == PDFModel.Truncated)
                return row.Append('1').ToString();
            return row.Append(Pattern(cluster, right)).Append(STOP).ToString();
        }

        private static string Pattern(int cluster, int codeword)
        {
            // Each codeword has four hex digits at codeword * 4 in its cluster's string; the
            // leading 1 plus 16 binary digits give 17 modules per codeword.
            int v = Convert.ToInt32(patterns[cluster].Substring(codeword * 4, 4), 16);
            return "1" + Convert.ToString(v, 2).PadLeft(16, '0');
        }

        /// <summary>
        /// Module width, row height and quiet zone in the given unit; whole pixels in pixel output.
        /// </summary>
        private void Layout(Unit unit, double dpiX, double dpiY, out double module, out double rowHeight, out double quiet, out int width)
        {
            // The width in modules is 17 per data column plus 69 for start, the two indicators and
            // stop, or plus 35 when truncated; 2 columns give 103.
            width = 17 * columns + (barCodeProp.PDFModel == PDFModel.Truncated ? 35 : 69);
            // The quiet zone is converted with dpiX and used on all four sides.
            quiet = ConvertUnits.InternalConvertUnit(Unit.Millimeter, unit, barCodeProp.InternalQuiet, dpiX);
            // With BarWidth set, the module is that width less both quiet zones, divided by the
            // module count; otherwise it is the Element size.
            if (barCodeProp.BarWidth > 0)
                module = (ConvertUnits.InternalConvertUnit(Unit.Millimeter, unit, barCodeProp.InternalBarWidth, dpiX) - quiet * 2) / width;
            else
                module = ConvertUnits.InternalConvertUnit(Unit.Millimeter, unit, barCodeProp.InternalElement, dpiX);
            // Row height is PDFRatio modules, converted to millimetres through dpiX and back
            // through dpiY so the shape holds when the two resolutions differ. In millimetre
            // output the conversions cancel.
            rowHeight = ConvertUnits.InternalConvertUnit(unit, Unit.Millimeter, module, dpiX) * barCodeProp.PDFRatio;
            rowHeight = ConvertUnits.InternalConvertUnit(Unit.Millimeter, unit, rowHeight, dpiY);
            if (unit == Unit.Pixel)
            {
                // Pixel output rounds to whole pixels, at least 1, and takes the row height from
                // the rounded module. For example, a module of 2.4 at equal resolutions with
                // PDFRatio 3 gives 2 and 6.
                module = Math.Max(1, Math.Round(module));
                rowHeight = Math.Max(1, Math.Round(module * barCodeProp.PDFRatio * dpiY / dpiX));
                quiet = Math.Round(quiet);
            }
        }

        protected internal override bool CalcBarCodeSize()
        {
            // patternSize is 0 until an encoding succeeds; in that case the size is a fixed 200 by
            // 100 pixels and false is returned.
            if (patternSize == 0)
            {
                SetBarCodeSize(Unit.Pixel, 200, 100);
                return false;
            }
            // Sizes are worked out in pixels for pixel units and in millimetres for all others.
            Unit unit = barCodeProp.Unit == Unit.Pixel ? Unit.Pixel : Unit.Millimeter;
            double module, rowHeight, quiet;
            int width;
            Layout(unit, barCodeProp.DpiX, barCodeProp.DpiY, out module, out rowHeight, out quiet, out width);
            SetBarCodeSize(unit, module * width + quiet * 2, rowHeight * rows + quiet * 2);
            return true;
        }

        protected internal override BarCodeSizeD GetScaleSize()
        {
            double module, rowHeight, quiet;
            int width;
            // Measured in pixels at the set DpiX and DpiY, whatever the unit.
            Layout(Unit.Pixel, barCodeProp.DpiX, barCodeProp.DpiY, out module, out rowHeight, out quiet, out width);
            return ScaleSize(module * width + quiet * 2, rowHeight * rows + quiet * 2);
        }

        internal override void Draw(Graphics g, bool display)
        {
            Matrix sourceMatrix = g.Transform;
            GraphicsUnit sourceGraphicsUnit = g.PageUnit;
            base.Draw(g, display);
            double dpiX, dpiY;
            Unit unit = SetDrawUnit(g, display, out dpiX, out dpiY);
            double module, rowHeight, quiet;
            int width;
            Layout(unit, dpiX, dpiY, out module, out rowHeight, out quiet, out width);
            // The background covers the symbol and its quiet zones before the bars are drawn on
            // it.
            g.FillRectangle(barCodeProp.BackColorBrush, 0, 0, (float)(module * width + quiet * 2), (float)(rowHeight * rows + quiet * 2));
            for (int r = 0; r < rows; r++)
            {
                string row = RowModules(r);
                for (int x = 0; x < row.Length; x++)
                {
                    if (row[x] != '1') continue;
                    // Adjacent bar modules are drawn as one rectangle, so 11101 becomes widths of
                    // 3 and 1 modules; x then jumps to the run's last module.
                    int run = 1;
                    while (x + run < row.Length && row[x + run] == '1') run++;
                    FillRectangle(g, quiet + x * module, quiet + r * rowHeight, run * module, rowHeight, unit, dpiX, dpiY);
                    x += run - 1;
                }
            }
            DrawDemoString(g, quiet, 0, display);
            // Restores the page unit and transform saved on entry.
            g.PageUnit = sourceGraphicsUnit;
            g.Transform = sourceMatrix;
            sourceMatrix.Dispose();
        }

        #endregion
    }
}
