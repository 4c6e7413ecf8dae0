/*
 * Answers a yes/no question for the PDF/A validator: is a given name one of a fixed set of
 * strings? IsListedName passes the name to ao.ComputeStringHash, uses the returned uint to jump to
 * at most one case of a switch, and then does an exact string comparison against the single string
 * that case gets from k.amz. Values with no case, and names that reach a case but differ from its
 * string, both give false. The method is static and reads no fields, so calls can come in any
 * order and share no state with the rest of the partial class.
 */
using WebAlvetor.ABCpdf12.Internal;
using WebAlvetor.ABCpdf12;

namespace WebAlvetor.ABCpdf12.Internal.PdfA
{
	internal partial class PdfAValidator : PdfValidator
	{
		/// <summary>
		/// Returns true only when name equals one of the strings named in the case arms below. Each
		/// lookup costs one call to ao.ComputeStringHash, at most one call to k.amz, and one string
		/// comparison. The call count does not grow with the number of listed names, because the
		/// switch value picks the single arm to test. Nothing is cached between calls.
		/// </summary>
		private static bool IsListedName(string name)
		{
			// The switch value is whatever ao.ComputeStringHash returns for this exact name. Every
			// case label below is tied to that output. If that method ever returned a different
			// value for the same string, the name would land in the wrong arm or in no arm, and a
			// listed name would come back false.
			uint n = ao.ComputeStringHash(name);
			// The switch value alone is never taken as proof of a match. Each arm still compares
			// the full string, so a different name that produces the same uint as a listed one
			// still returns false. Case labels must be distinct in C#. To add a name whose value
			// equals an existing label, put a second comparison in that same arm, joined with ||,
			// rather than adding a new case.
			switch (n)
			{
				// Worked case: when the computed value is 5724138, the method returns true only if
				// name is equal to the string returned by k.amz(-2062434457). Any other name with
				// that value returns false from this arm and does not fall through to later arms.
				// The same shape holds for every arm down to the last one.
				case 5724138U: return name == k.amz(-2062434457);
				// The == operator on two strings in C# compares ordinally, character by character,
				// with no culture rules or case folding. A name that differs from a listed string
				// only in upper or lower case therefore returns false. Such a name may also land
				// on a different arm, or on none.
				case 17254111U: return name == k.amz(-2062426244);
				case 24843125U: return name == k.amz(-2062436298);
				case 30871156U: return name == k.amz(-2062372347);
				case 49676516U: return name == k.amz(-2062426272);
				case 53325278U: return name == k.amz(-2062426195);
				case 55079499U: return name == k.amz(-2062523092);
				case 55276444U: return name == k.amz(-2062455509);
				case 65399724U: return name == k.amz(-2062434870);
				case 68538398U: return name == k.amz(-2062438298);
				case 114665541U: return name == k.amz(-2062438307);
				case 145598445U: return name == k.amz(-2062435349);
				case 151291854U: return name == k.amz(-2062434367);
				case 158141983U: return name == k.amz(-2062430112);
				case 176386185U: return name == k.amz(-2062446982);
				case 191953694U: return name == k.amz(-2062435002);
				case 193619472U: return name == k.amz(-2062434770);
				case 219569823U: return name == k.amz(-2062422844);
				case 229041058U: return name == k.amz(-2062435530);
				case 246031843U: return name == k.amz(-2062472561);
				case 285000474U: return name == k.amz(-2062436344);
				case 295320149U: return name == k.amz(-2062430019);
				case 314894352U: return name == k.amz(-2062436033);
				case 319898229U: return name == k.amz(-2062452817);
				case 327688759U: return name == k.amz(-2062373677);
				case 359542462U: return name == k.amz(-2062435787);
				case 371617621U: return name == k.amz(-2062438391);
				case 375487463U: return name == k.amz(-2062439869);
				case 394605889U: return name == k.amz(-2062427768);
				case 447191612U: return name == k.amz(-2062449392);
				case 480826037U: return name == k.amz(-2062433073);
				case 504376492U: return name == k.amz(-2062435429);
				// Labels such as 504376492 and 504418323 are close in value but unrelated. Each
				// arm checks only its own string, so nearness of two labels has no effect on the
				// result.
				case 504418323U: return name == k.amz(-2062461913);
				case 543192134U: return name == k.amz(-2062435931);
				case 560682936U: return name == k.amz(-2062438282);
				case 565819941U: return name == k.amz(-2062435233);
				case 583986249U: return name == k.amz(-2062427660);
				case 586105328U: return name == k.amz(-2062436198);
				case 614805985U: return name == k.amz(-2062462728);
				case 620553930U: return name == k.amz(-2062438219);
				case 623100287U: return name == k.amz(-2062435175);
				case 633341826U: return name == k.amz(-2062434603);
				case 662290116U: return name == k.amz(-2062436078);
				case 668277163U: return name == k.amz(-2062434831);
				case 671522156U: return name == k.amz(-2062422831);
				case 672389792U: return name == k.amz(-2062429968);
				case 673148245U: return name == k.amz(-2062435117);
				case 678890682U: return name == k.amz(-2062435562);
				case 682707277U: return name == k.amz(-2062437674);
				case 706395130U: return name == k.amz(-2062443203);
				case 713782943U: return name == k.amz(-2062372343);
				case 716115841U: return name == k.amz(-2062461135);
				case 735246240U: return name == k.amz(-2062435903);
				case 737706244U: return name == k.amz(-2062435717);
				case 738042936U: return name == k.amz(-2062458051);
				case 739554168U: return name == k.amz(-2062465955);
				case 754422239U: return name == k.amz(-2062434313);
				case 757987505U: return name == k.amz(-2062436201);
				case 759730132U: return name == k.amz(-2062423626);
				case 769611340U: return name == k.amz(-2062435589);
				case 776067221U: return name == k.amz(-2062435765);
				case 795473317U: return name == k.amz(-2062437935);
				case 796199151U: return name == k.amz(-2062438277);
				case 804990920U: return name == k.amz(-2062448924);
				case 814788611U: return name == k.amz(-2062434709);
				case 821721083U: return name == k.amz(-2062423335);
				case 835243284U: return name == k.amz(-2062436094);
				case 849065631U: return name == k.amz(-2062422531);
				case 889043645U: return name == k.amz(-2062438158);
				case 890392770U: return name == k.amz(-2062435980);
				case 891186786U: return name == k.amz(-2062435447);
				case 893954450U: return name == k.amz(-2062369142);
				case 894689925U: return name == k.amz(-2062437694);
				case 897475096U: return name == k.amz(-2062435398);
				case 897821950U: return name == k.amz(-2062438351);
				case 922304124U: return name == k.amz(-2062456356);
				case 924367599U: return name == k.amz(-2062461862);
				case 925952886U: return name == k.amz(-2062456722);
				case 936329221U: return name == k.amz(-2062434758);
				case 954666857U: return name == k.amz(-2062450799);
				case 956250915U: return name == k.amz(-2062434659);
				case 957020405U: return name == k.amz(-2062434583);
				case 967232706U: return name == k.amz(-2062423233);
				case 1023147713U: return name == k.amz(-2062444737);
				case 1052879335U: return name == k.amz(-2062435694);
				case 1110825502U: return name == k.amz(-2062435952);
				// The labels run in ascending numeric order. Keeping that order when adding or
				// removing an entry makes it easy to spot a duplicate label before the compiler
				// reports it. The order itself does not change the result.
				case 1133652888U: return name == k.amz(-2062435833);
				case 1134981138U: return name == k.amz(-2062435189);
				case 1135433081U: return name == k.amz(-2062476349);
				case 1136722199U: return name == k.amz(-2062370283);
				case 1149122518U: return name == k.amz(-2062434442);
				case 1149765162U: return name == k.amz(-2062459085);
				case 1158323623U: return name == k.amz(-2062456786);
				case 1159871076U: return name == k.amz(-2062370136);
				case 1206293804U: return name == k.amz(-2062444450);
				case 1207971090U: return name == k.amz(-2062449500);
				case 1209251018U: return name == k.amz(-2062448395);
				case 1210383851U: return name == k.amz(-2062435271);
				case 1211516684U: return name == k.amz(-2062458017);
				case 1213090802U: return name == k.amz(-2062462041);
				case 1214473898U: return name == k.amz(-2062383232);
				case 1219821124U: return name == k.amz(-2062435664);
				case 1233024316U: return name == k.amz(-2062438382);
				case 1268723927U: return name == k.amz(-2062434373);
				case 1279571504U: return name == k.amz(-2062435908);
				case 1289912527U: return name == k.amz(-2062434480);
				case 1317580413U: return name == k.amz(-2062434395);
				case 1323692662U: return name == k.amz(-2062434882);
				case 1330461687U: return name == k.amz(-2062470472);
				case 1355287449U: return name == k.amz(-2062438321);
				case 1377310857U: return name == k.amz(-2062374097);
				case 1379614481U: return name == k.amz(-2062465250);
				case 1380231812U: return name == k.amz(-2062461872);
				case 1413975209U: return name == k.amz(-2062422296);
				case 1420546355U: return name == k.amz(-2062438034);
				case 1423488112U: return name == k.amz(-2062460585);
				case 1428414325U: return name == k.amz(-2062436269);
				case 1430640965U: return name == k.amz(-2062435075);
				case 1462048136U: return name == k.amz(-2062438238);
				case 1466648737U: return name == k.amz(-2062430094);
				case 1474294423U: return name == k.amz(-2062444195);
				case 1477407722U: return name == k.amz(-2062435927);
				case 1477452293U: return name == k.amz(-2062440386);
				case 1479414135U: return name == k.amz(-2062435154);
				case 1487098957U: return name == k.amz(-2062430190);
				case 1496468486U: return name == k.amz(-2062434933);
				case 1509211601U: return name == k.amz(-2062436056);
				case 1542024555U: return name == k.amz(-2062434824);
				case 1545789136U: return name == k.amz(-2062487897);
				case 1562518464U: return name == k.amz(-2062476775);
				case 1569418667U: return name == k.amz(-2062422042);
				case 1629677231U: return name == k.amz(-2062487890);
				case 1632789104U: return name == k.amz(-2062435124);
				case 1635096235U: return name == k.amz(-2062435064);
				case 1643411194U: return name == k.amz(-2062435735);
				case 1665070261U: return name == k.amz(-2062465197);
				case 1695058924U: return name == k.amz(-2062434914);
				case 1702111423U: return name == k.amz(-2062381916);
				case 1766083233U: return name == k.amz(-2062423262);
				case 1770775544U: return name == k.amz(-2062436276);
				case 1771842946U: return name == k.amz(-2062462763);
				case 1795259425U: return name == k.amz(-2062431329);
				case 1797863402U: return name == k.amz(-2062432634);
				case 1798537963U: return name == k.amz(-2062476786);
				case 1800112081U: return name == k.amz(-2062476678);
				case 1809966536U: return name == k.amz(-2062476715);
				case 1813533222U: return name == k.amz(-2062372114);
				case 1815363873U: return name == k.amz(-2062435221);
				case 1829186189U: return name == k.amz(-2062428008);
				case 1863842679U: return name == k.amz(-2062438265);
				case 1918284368U: return name == k.amz(-2062435375);
				case 1920514119U: return name == k.amz(-2062459124);
				case 1952504512U: return name == k.amz(-2062435814);
				case 1958830336U: return name == k.amz(-2062435328);
				case 1961755069U: return name == k.amz(-2062436347);
				case 1976490910U: return name == k.amz(-2062375940);
				case 1978013866U: return name == k.amz(-2062511012);
				case 1979316826U: return name == k.amz(-2062438136);
				case 1989698107U: return name == k.amz(-2062447342);
				case 1989733269U: return name == k.amz(-2062435033);
				case 1991736602U: return name == k.amz(-2062434531);
				case 1992519868U: return name == k.amz(-2062435802);
				case 2025653206U: return name == k.amz(-2062470729);
				case 2034236439U: return name == k.amz(-2062438249);
				case 2059260051U: return name == k.amz(-2062435068);
				case 2111105165U: return name == k.amz(-2062476766);
				case 2127186462U: return name == k.amz(-2062457783);
				case 2131063274U: return name == k.amz(-2062480227);
				case 2141013364U: return name == k.amz(-2062436119);
				case 2143020712U: return name == k.amz(-2062443385);
				case 2151469755U: return name == k.amz(-2062434716);
				case 2164309140U: return name == k.amz(-2062448058);
				case 2165009602U: return name == k.amz(-2062434620);
				case 2191266556U: return name == k.amz(-2062435513);
				case 2218771011U: return name == k.amz(-2062434390);
				case 2219818903U: return name == k.amz(-2062442893);
				case 2223556782U: return name == k.amz(-2062436171);
				case 2244589370U: return name == k.amz(-2062435667);
				case 2247736168U: return name == k.amz(-2062435624);
				case 2252740341U: return name == k.amz(-2062467596);
				case 2290484163U: return name == k.amz(-2062437939);
				case 2300405747U: return name == k.amz(-2062435228);
				case 2305307548U: return name == k.amz(-2062435955);
				case 2307926317U: return name == k.amz(-2062435284);
				case 2311128273U: return name == k.amz(-2062438102);
				case 2319433256U: return name == k.amz(-2062455213);
				case 2339366755U: return name == k.amz(-2062437908);
				case 2340704222U: return name == k.amz(-2062438195);
				case 2342265127U: return name == k.amz(-2062467496);
				// Each arm calls k.amz with a different constant and returns straight away. So at
				// most one such call happens per lookup, and the argument used depends only on
				// which label matched.
				case 2347024801U: return name == k.amz(-2062523015);
				case 2369337602U: return name == k.amz(-2062436247);
				case 2380529352U: return name == k.amz(-2062436217);
				case 2385508033U: return name == k.amz(-2062438010);
				case 2386938644U: return name == k.amz(-2062447057);
				case 2392804120U: return name == k.amz(-2062449783);
				case 2415550777U: return name == k.amz(-2062434730);
				case 2422782770U: return name == k.amz(-2062435024);
				case 2442354828U: return name == k.amz(-2062435311);
				case 2564013673U: return name == k.amz(-2062435549);
				case 2574792601U: return name == k.amz(-2062438176);
				case 2580104964U: return name == k.amz(-2062437995);
				case 2599823278U: return name == k.amz(-2062423270);
				case 2604231389U: return name == k.amz(-2062460607);
				case 2632123291U: return name == k.amz(-2062378203);
				case 2633020069U: return name == k.amz(-2062474809);
				case 2645672597U: return name == k.amz(-2062435596);
				case 2653089290U: return name == k.amz(-2062435390);
				case 2656709965U: return name == k.amz(-2062423285);
				case 2701713282U: return name == k.amz(-2062457747);
				case 2818000361U: return name == k.amz(-2062370757);
				case 2844202186U: return name == k.amz(-2062422280);
				case 2850975706U: return name == k.amz(-2062476605);
				case 2869993997U: return name == k.amz(-2062380119);
				case 2873555720U: return name == k.amz(-2062482400);
				case 2879007468U: return name == k.amz(-2062423488);
				case 2885211357U: return name == k.amz(-2062464348);
				case 2889194853U: return name == k.amz(-2062423091);
				case 2907980824U: return name == k.amz(-2062523730);
				case 2918126872U: return name == k.amz(-2062435214);
				case 2918480805U: return name == k.amz(-2062434635);
				case 2931049365U: return name == k.amz(-2062437926);
				case 2934105817U: return name == k.amz(-2062434419);
				case 2940836326U: return name == k.amz(-2062435330);
				case 2944525511U: return name == k.amz(-2062429179);
				case 2976845991U: return name == k.amz(-2062431572);
				case 2978273213U: return name == k.amz(-2062445339);
				case 2982579874U: return name == k.amz(-2062435710);
				case 2987171172U: return name == k.amz(-2062436314);
				case 2988033816U: return name == k.amz(-2062435615);
				case 3009669186U: return name == k.amz(-2062435095);
				case 3024840459U: return name == k.amz(-2062426169);
				case 3027043162U: return name == k.amz(-2062435884);
				case 3060808458U: return name == k.amz(-2062426220);
				case 3064570446U: return name == k.amz(-2062435634);
				case 3075058468U: return name == k.amz(-2062449586);
				case 3076032687U: return name == k.amz(-2062438071);
				case 3080070398U: return name == k.amz(-2062432021);
				case 3103714051U: return name == k.amz(-2062465210);
				case 3104697662U: return name == k.amz(-2062435414);
				case 3123124719U: return name == k.amz(-2062437903);
				case 3134984681U: return name == k.amz(-2062427079);
				case 3140176888U: return name == k.amz(-2062435870);
				case 3143123291U: return name == k.amz(-2062455129);
				case 3146566444U: return name == k.amz(-2062436186);
				case 3158412736U: return name == k.amz(-2062434350);
				case 3162018625U: return name == k.amz(-2062426183);
				case 3179013341U: return name == k.amz(-2062435746);
				case 3190065193U: return name == k.amz(-2062437893);
				case 3220866424U: return name == k.amz(-2062437966);
				case 3222007936U: return name == k.amz(-2062499229);
				case 3224209225U: return name == k.amz(-2062434547);
				case 3235391367U: return name == k.amz(-2062434961);
				case 3238785555U: return name == k.amz(-2062499213);
				case 3242461418U: return name == k.amz(-2062434799);
				case 3253401229U: return name == k.amz(-2062422873);
				case 3255563174U: return name == k.amz(-2062504126);
				case 3264781005U: return name == k.amz(-2062436010);
				case 3272340793U: return name == k.amz(-2062507802);
				case 3276655538U: return name == k.amz(-2062465173);
				case 3289118412U: return name == k.amz(-2062487497);
				case 3299722869U: return name == k.amz(-2062437975);
				case 3304671587U: return name == k.amz(-2062423074);
				case 3306744842U: return name == k.amz(-2062443559);
				case 3322673650U: return name == k.amz(-2062499133);
				case 3335332236U: return name == k.amz(-2062435151);
				case 3339451269U: return name == k.amz(-2062507946);
				case 3356228888U: return name == k.amz(-2062504022);
				case 3370894644U: return name == k.amz(-2062434693);
				case 3373006507U: return name == k.amz(-2062544294);
				case 3388257735U: return name == k.amz(-2062436231);
				case 3389784126U: return name == k.amz(-2062499619);
				case 3392145323U: return name == k.amz(-2062438353);
				case 3406561745U: return name == k.amz(-2062499656);
				case 3413371114U: return name == k.amz(-2062437992);
				case 3423339364U: return name == k.amz(-2062499756);
				case 3440116983U: return name == k.amz(-2062509316);
				case 3453231327U: return name == k.amz(-2062467317);
				case 3456894602U: return name == k.amz(-2062504323);
				case 3458160304U: return name == k.amz(-2062481020);
				case 3473672221U: return name == k.amz(-2062504030);
				case 3476087315U: return name == k.amz(-2062434855);
				case 3485989871U: return name == k.amz(-2062422131);
				case 3490449840U: return name == k.amz(-2062499205);
				case 3492353034U: return name == k.amz(-2062473970);
				case 3504140443U: return name == k.amz(-2062375960);
				case 3507227459U: return name == k.amz(-2062495792);
				// To remove a name from the set, delete its whole case line. The switch value for
				// that name then matches no label, and the call ends at the closing return false.
				case 3509173160U: return name == k.amz(-2062435251);
				case 3524005078U: return name == k.amz(-2062504152);
				case 3540782697U: return name == k.amz(-2062509372);
				case 3543355588U: return name == k.amz(-2062435490);
				case 3557560316U: return name == k.amz(-2062507831);
				case 3573187696U: return name == k.amz(-2062438395);
				case 3574337935U: return name == k.amz(-2062505835);
				case 3577057898U: return name == k.amz(-2062380261);
				case 3591115554U: return name == k.amz(-2062507815);
				case 3607893173U: return name == k.amz(-2062487403);
				case 3615340775U: return name == k.amz(-2062449525);
				case 3635413314U: return name == k.amz(-2062438023);
				case 3684493371U: return name == k.amz(-2062433061);
				case 3686366637U: return name == k.amz(-2062448016);
				case 3688814324U: return name == k.amz(-2062380265);
				case 3691781268U: return name == k.amz(-2062517029);
				case 3708558887U: return name == k.amz(-2062499221);
				case 3715457417U: return name == k.amz(-2062452847);
				case 3723658806U: return name == k.amz(-2062434330);
				case 3739999140U: return name == k.amz(-2062436103);
				case 3742114125U: return name == k.amz(-2062518324);
				case 3758891744U: return name == k.amz(-2062438179);
				case 3772216453U: return name == k.amz(-2062453189);
				case 3775669363U: return name == k.amz(-2062503990);
				case 3792446982U: return name == k.amz(-2062504118);
				case 3806647739U: return name == k.amz(-2062423983);
				case 3809224601U: return name == k.amz(-2062507874);
				case 3813239489U: return name == k.amz(-2062435488);
				case 3824057764U: return name == k.amz(-2062436321);
				case 3826002220U: return name == k.amz(-2062516729);
				case 3834269720U: return name == k.amz(-2062445635);
				case 3846717740U: return name == k.amz(-2062462785);
				case 3848288996U: return name == k.amz(-2062449736);
				case 3852498143U: return name == k.amz(-2062420699);
				case 3859557458U: return name == k.amz(-2062504284);
				case 3876335077U: return name == k.amz(-2062507954);
				case 3880311349U: return name == k.amz(-2062434958);
				case 3886196380U: return name == k.amz(-2062435199);
				case 3893112696U: return name == k.amz(-2062504439);
				case 3896403619U: return name == k.amz(-2062456627);
				case 3902055289U: return name == k.amz(-2062434650);
				case 3909890315U: return name == k.amz(-2062504447);
				case 3926667934U: return name == k.amz(-2062434523);
				case 3929185429U: return name == k.amz(-2062434986);
				case 3933747818U: return name == k.amz(-2062434688);
				case 3943445553U: return name == k.amz(-2062507783);
				case 3954272004U: return name == k.amz(-2062438114);
				case 3960223172U: return name == k.amz(-2062504110);
				case 3971587521U: return name == k.amz(-2062435817);
				case 3975184120U: return name == k.amz(-2062435999);
				case 3977000791U: return name == k.amz(-2062507791);
				case 3993778410U: return name == k.amz(-2062504379);
				case 4010556029U: return name == k.amz(-2062504102);
				case 4018823297U: return name == k.amz(-2062438056);
				case 4027333648U: return name == k.amz(-2062434499);
				case 4028358905U: return name == k.amz(-2062456649);
				case 4037194951U: return name == k.amz(-2062445718);
				case 4043461479U: return name == k.amz(-2062438107);
				case 4044111267U: return name == k.amz(-2062434507);
				case 4060888886U: return name == k.amz(-2062503960);
				case 4075356123U: return name == k.amz(-2062434846);
				case 4077666505U: return name == k.amz(-2062504364);
				case 4083465535U: return name == k.amz(-2062438139);
				case 4091599550U: return name == k.amz(-2062435526);
				case 4094444124U: return name == k.amz(-2062507839);
				case 4111221743U: return name == k.amz(-2062434515);
				case 4119169637U: return name == k.amz(-2062427617);
				case 4127999362U: return name == k.amz(-2062507823);
				case 4137302788U: return name == k.amz(-2062429977);
				case 4140848382U: return name == k.amz(-2062426308);
				case 4144776981U: return name == k.amz(-2062516673);
				case 4149348563U: return name == k.amz(-2062475189);
				case 4149934955U: return name == k.amz(-2062434905);
				case 4160372143U: return name == k.amz(-2062435469);
				case 4186101516U: return name == k.amz(-2062436026);
				case 4195590642U: return name == k.amz(-2062456704);
				case 4219296573U: return name == k.amz(-2062434904);
				case 4228665076U: return name == k.amz(-2062504356);
				case 4236940919U: return name == k.amz(-2062376040);
				case 4242345164U: return name == k.amz(-2062434416);
				case 4245442695U: return name == k.amz(-2062531675);
				case 4248779197U: return name == k.amz(-2062434495);
				case 4272119581U: return name == k.amz(-2062470922);
				case 4278997933U: return name == k.amz(-2062434555);
				case 4279247785U: return name == k.amz(-2062435045);
				case 4284375201U: return name == k.amz(-2062435854);
				// Last arm, 373 case labels in all, from 5724138 up to 4287898693. Label values
				// above int.MaxValue are valid here because both the switch value and the labels
				// are uint. This arm follows the same rule as the others: it returns true only on
				// an exact string match.
				case 4287898693U: return name == k.amz(-2062435511);
			}
			// Reached only when the value from ao.ComputeStringHash matches no case label. Such a
			// name cannot be in the set, because every listed string has its own arm. No string
			// comparison or k.amz call is made on this path.
			return false;
		}
	}
}
