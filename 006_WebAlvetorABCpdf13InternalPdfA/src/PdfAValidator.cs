/*
 * Decides whether a name belongs to a fixed set of accepted names. It hashes the name with
 * aq.ComputeStringHash, uses the hash to pick at most one switch case, and confirms the match by
 * comparing the name with the text that am.aze returns for that case's integer. A confirmed match
 * returns true; every other path ends at the single false result at the bottom. The method is
 * static and reads no fields of the class, so it needs no validator instance and no call order.
 */
namespace WebAlvetor.ABCpdf13.Internal.PdfA {
	partial class PdfAValidator : PdfValidator {
		/// <summary>
		/// Returns true only when two things hold: the name's hash equals one of the case labels,
		/// and the name then equals that case's comparison text. A hash match alone is not enough.
		/// To accept a new name, compute its hash with the same aq.ComputeStringHash used here, add
		/// a case with that label, and compare against the new text inside it. To drop a name,
		/// delete its whole case; reusing the label with other text would accept a different
		/// string.
		/// </summary>
		static bool IsRecognizedName(string name) {
			// Every label assumes the exact values aq.ComputeStringHash produces. If that
			// function's output changed, each accepted name would land in the wrong case or in
			// none, and the method would return false for it. A name whose hash matches no label
			// skips all comparisons and goes straight to the final return false, so am.aze is
			// never called for it. Case labels are distinct uint constants, because C# rejects
			// duplicate labels in one switch.
			switch (aq.ComputeStringHash(name)) {
				// Worked trace: a name hashing to 3880311349 enters this case and no other. If it
				// equals this case's text, the method returns true here. If not, the break sends
				// control to the final return false, and no other case is tried.
				case 3880311349u: {
					// The full string comparison is what actually decides membership. Different
					// strings can share a 32-bit hash, so without this test any string that
					// collided with a label would be accepted. Because only one case runs per
					// call, am.aze is called at most once per invocation, and only after the hash
					// has already matched.
					if (name == am.aze(-1399717379)) {
						// Returning at once ends the search. No later case can change the result
						// once a name is confirmed.
						return true;
					}
					// The break leaves the switch without trying any other case. If a new accepted
					// name ever had the same hash as an existing label, its comparison would have
					// to go inside this same case, next to the existing one, instead of under a
					// second label.
					break;
				}
				case 1695058924u: {
					if (name == am.aze(-1399717863)) {
						return true;
					}
					break;
				}
				case 1635096235u: {
					if (name == am.aze(-1399717481)) {
						return true;
					}
					break;
				}
				case 191953694u: {
					if (name == am.aze(-1399717439)) {
						return true;
					}
					break;
				}
				case 1323692662u: {
					if (name == am.aze(-1399717831)) {
						return true;
					}
					break;
				}
				case 1496468486u: {
					if (name == am.aze(-1399717868)) {
						return true;
					}
					break;
				}
				case 4149934955u: {
					if (name == am.aze(-1399717856)) {
						return true;
					}
					break;
				}
				case 4279247785u: {
					if (name == am.aze(-1399717404)) {
						return true;
					}
					break;
				}
				case 894689925u: {
					if (name == am.aze(-1399702195)) {
						return true;
					}
					break;
				}
				case 682707277u: {
					if (name == am.aze(-1399702191)) {
						return true;
					}
					break;
				}
				case 4043461479u: {
					if (name == am.aze(-1399702110)) {
						return true;
					}
					break;
				}
				case 2311128273u: {
					if (name == am.aze(-1399702091)) {
						return true;
					}
					break;
				}
				case 4083465535u: {
					if (name == am.aze(-1399702142)) {
						return true;
					}
					break;
				}
				case 1979316826u: {
					if (name == am.aze(-1399702121)) {
						return true;
					}
					break;
				}
				case 3954272004u: {
					if (name == am.aze(-1399702119)) {
						return true;
					}
					break;
				}
				case 754422239u: {
					if (name == am.aze(-1399701904)) {
						return true;
					}
					break;
				}
				case 3635413314u: {
					if (name == am.aze(-1399702074)) {
						return true;
					}
					break;
				}
				case 3076032687u: {
					if (name == am.aze(-1399702058)) {
						return true;
					}
					break;
				}
				case 4018823297u: {
					if (name == am.aze(-1399702489)) {
						return true;
					}
					break;
				}
				case 3299722869u: {
					if (name == am.aze(-1399702474)) {
						return true;
					}
					break;
				}
				case 3220866424u: {
					if (name == am.aze(-1399702467)) {
						return true;
					}
					break;
				}
				case 2385508033u: {
					if (name == am.aze(-1399702527)) {
						return true;
					}
					break;
				}
				case 2580104964u: {
					if (name == am.aze(-1399702510)) {
						return true;
					}
					break;
				}
				case 3413371114u: {
					if (name == am.aze(-1399702425)) {
						return true;
					}
					break;
				}
				case 2339366755u: {
					if (name == am.aze(-1399702421)) {
						return true;
					}
					break;
				}
				case 3123124719u: {
					if (name == am.aze(-1399702402)) {
						return true;
					}
					break;
				}
				case 3190065193u: {
					if (name == am.aze(-1399702460)) {
						return true;
					}
					break;
				}
				case 2290484163u: {
					if (name == am.aze(-1399702454)) {
						return true;
					}
					break;
				}
				case 795473317u: {
					if (name == am.aze(-1399702434)) {
						return true;
					}
					break;
				}
				case 2931049365u: {
					if (name == am.aze(-1399702363)) {
						return true;
					}
					break;
				}
				case 3392145323u: {
					if (name == am.aze(-1399702360)) {
						return true;
					}
					break;
				}
				case 897821950u: {
					if (name == am.aze(-1399702338)) {
						return true;
					}
					break;
				}
				case 3573187696u: {
					if (name == am.aze(-1399702398)) {
						return true;
					}
					break;
				}
				case 371617621u: {
					if (name == am.aze(-1399702378)) {
						return true;
					}
					break;
				}
				case 1233024316u: {
					if (name == am.aze(-1399702371)) {
						return true;
					}
					break;
				}
				case 68538398u: {
					if (name == am.aze(-1399702303)) {
						return true;
					}
					break;
				}
				case 560682936u: {
					if (name == am.aze(-1399702287)) {
						return true;
					}
					break;
				}
				case 796199151u: {
					if (name == am.aze(-1399702332)) {
						return true;
					}
					break;
				}
				case 1355287449u: {
					if (name == am.aze(-1399702328)) {
						return true;
					}
					break;
				}
				case 114665541u: {
					if (name == am.aze(-1399702310)) {
						return true;
					}
					break;
				}
				case 1462048136u: {
					if (name == am.aze(-1399701715)) {
						return true;
					}
					break;
				}
				case 3289118412u: {
					if (name == am.aze(-1399627507)) {
						return true;
					}
					break;
				}
				// The labels here and in the cases that follow are listed one after another, but
				// their order in the switch has no effect. Each case is matched only by its own
				// label, so a case can be moved or inserted anywhere without changing any result.
				case 3339451269u: {
					if (name == am.aze(-1399622855)) {
						return true;
					}
					break;
				}
				case 3322673650u: {
					if (name == am.aze(-1399632815)) {
						return true;
					}
					break;
				}
				case 3238785555u: {
					if (name == am.aze(-1399632388)) {
						return true;
					}
					break;
				}
				case 3222007936u: {
					if (name == am.aze(-1399632404)) {
						return true;
					}
					break;
				}
				case 3272340793u: {
					if (name == am.aze(-1399651316)) {
						return true;
					}
					break;
				}
				case 3255563174u: {
					if (name == am.aze(-1399644860)) {
						return true;
					}
					break;
				}
				case 3440116983u: {
					if (name == am.aze(-1399629851)) {
						return true;
					}
					break;
				}
				case 3423339364u: {
					if (name == am.aze(-1399631923)) {
						return true;
					}
					break;
				}
				case 3473672221u: {
					if (name == am.aze(-1399595190)) {
						return true;
					}
					break;
				}
				case 3456894602u: {
					if (name == am.aze(-1399620394)) {
						return true;
					}
					break;
				}
				case 3373006507u: {
					if (name == am.aze(-1399604170)) {
						return true;
					}
					break;
				}
				case 3356228888u: {
					if (name == am.aze(-1399632823)) {
						return true;
					}
					break;
				}
				case 3406561745u: {
					if (name == am.aze(-1399631915)) {
						return true;
					}
					break;
				}
				case 3389784126u: {
					if (name == am.aze(-1399632280)) {
						return true;
					}
					break;
				}
				case 3574337935u: {
					if (name == am.aze(-1399637838)) {
						return true;
					}
					break;
				}
				case 3557560316u: {
					if (name == am.aze(-1399615966)) {
						return true;
					}
					break;
				}
				case 3607893173u: {
					if (name == am.aze(-1399627281)) {
						return true;
					}
					break;
				}
				case 3591115554u: {
					if (name == am.aze(-1399626309)) {
						return true;
					}
					break;
				}
				case 3507227459u: {
					if (name == am.aze(-1399631499)) {
						return true;
					}
					break;
				}
				case 3490449840u: {
					if (name == am.aze(-1399632444)) {
						return true;
					}
					break;
				}
				case 3540782697u: {
					if (name == am.aze(-1399631491)) {
						return true;
					}
					break;
				}
				case 3524005078u: {
					if (name == am.aze(-1399623487)) {
						return true;
					}
					break;
				}
				case 3708558887u: {
					if (name == am.aze(-1399632396)) {
						return true;
					}
					break;
				}
				case 3691781268u: {
					if (name == am.aze(-1399594241)) {
						return true;
					}
					break;
				}
				case 3742114125u: {
					if (name == am.aze(-1399613051)) {
						return true;
					}
					break;
				}
				case 620553930u: {
					if (name == am.aze(-1399701710)) {
						return true;
					}
					break;
				}
				case 1863842679u: {
					if (name == am.aze(-1399701760)) {
						return true;
					}
					break;
				}
				case 2034236439u: {
					if (name == am.aze(-1399701744)) {
						return true;
					}
					break;
				}
				case 2574792601u: {
					if (name == am.aze(-1399701649)) {
						return true;
					}
					break;
				}
				case 889043645u: {
					if (name == am.aze(-1399701635)) {
						return true;
					}
					break;
				}
				case 2422782770u: {
					if (name == am.aze(-1399717441)) {
						return true;
					}
					break;
				}
				case 3826002220u: {
					if (name == am.aze(-1399594533)) {
						return true;
					}
					break;
				}
				case 3876335077u: {
					if (name == am.aze(-1399622863)) {
						return true;
					}
					break;
				}
				case 3859557458u: {
					if (name == am.aze(-1399623455)) {
						return true;
					}
					break;
				}
				case 3775669363u: {
					if (name == am.aze(-1399622279)) {
						return true;
					}
					break;
				}
				case 3758891744u: {
					if (name == am.aze(-1399701670)) {
						return true;
					}
					break;
				}
				case 3809224601u: {
					if (name == am.aze(-1399622911)) {
						return true;
					}
					break;
				}
				case 3792446982u: {
					if (name == am.aze(-1399622227)) {
						return true;
					}
					break;
				}
				case 3977000791u: {
					if (name == am.aze(-1399623431)) {
						return true;
					}
					break;
				}
				case 3960223172u: {
					if (name == am.aze(-1399595174)) {
						return true;
					}
					break;
				}
				case 4010556029u: {
					if (name == am.aze(-1399595182)) {
						return true;
					}
					break;
				}
				case 3993778410u: {
					if (name == am.aze(-1399620605)) {
						return true;
					}
					break;
				}
				case 3909890315u: {
					if (name == am.aze(-1399623527)) {
						return true;
					}
					break;
				}
				case 3893112696u: {
					if (name == am.aze(-1399623535)) {
						return true;
					}
					break;
				}
				case 3943445553u: {
					if (name == am.aze(-1399622895)) {
						return true;
					}
					break;
				}
				case 3926667934u: {
					if (name == am.aze(-1399701598)) {
						return true;
					}
					break;
				}
				case 4111221743u: {
					if (name == am.aze(-1399701590)) {
						return true;
					}
					break;
				}
				case 4094444124u: {
					if (name == am.aze(-1399595102)) {
						return true;
					}
					break;
				}
				case 4144776981u: {
					if (name == am.aze(-1399594541)) {
						return true;
					}
					break;
				}
				case 4127999362u: {
					if (name == am.aze(-1399622903)) {
						return true;
					}
					break;
				}
				case 4044111267u: {
					if (name == am.aze(-1399701582)) {
						return true;
					}
					break;
				}
				case 4027333648u: {
					if (name == am.aze(-1399701574)) {
						return true;
					}
					break;
				}
				case 4077666505u: {
					if (name == am.aze(-1399623447)) {
						return true;
					}
					break;
				}
				case 4060888886u: {
					if (name == am.aze(-1399595198)) {
						return true;
					}
					break;
				}
				case 4245442695u: {
					if (name == am.aze(-1399599638)) {
						return true;
					}
					break;
				}
				case 4228665076u: {
					if (name == am.aze(-1399623439)) {
						return true;
					}
					break;
				}
				case 4278997933u: {
					if (name == am.aze(-1399701630)) {
						return true;
					}
					break;
				}
				case 3224209225u: {
					if (name == am.aze(-1399701622)) {
						return true;
					}
					break;
				}
				case 1991736602u: {
					if (name == am.aze(-1399701606)) {
						return true;
					}
					break;
				}
				// A small label such as 5724138 is an ordinary hash value. Labels can be anywhere
				// in the uint range, from 0 to 4294967295, and their size has no meaning for the
				// lookup beyond picking this one case.
				case 5724138u: {
					if (name == am.aze(-1399701536)) {
						return true;
					}
					break;
				}
				case 1149122518u: {
					if (name == am.aze(-1399701519)) {
						return true;
					}
					break;
				}
				case 3902055289u: {
					if (name == am.aze(-1399717599)) {
						return true;
					}
					break;
				}
				case 2151469755u: {
					if (name == am.aze(-1399701789)) {
						return true;
					}
					break;
				}
				case 814788611u: {
					if (name == am.aze(-1399701772)) {
						return true;
					}
					break;
				}
				case 2165009602u: {
					if (name == am.aze(-1399717565)) {
						return true;
					}
					break;
				}
				case 4075356123u: {
					if (name == am.aze(-1399717779)) {
						return true;
					}
					break;
				}
				case 3242461418u: {
					if (name == am.aze(-1399701858)) {
						return true;
					}
					break;
				}
				case 2934105817u: {
					if (name == am.aze(-1399702006)) {
						return true;
					}
					break;
				}
				case 2218771011u: {
					if (name == am.aze(-1399701963)) {
						return true;
					}
					break;
				}
				case 193619472u: {
					if (name == am.aze(-1399701847)) {
						return true;
					}
					break;
				}
				case 936329221u: {
					if (name == am.aze(-1399701883)) {
						return true;
					}
					break;
				}
				case 4160372143u: {
					if (name == am.aze(-1399716868)) {
						return true;
					}
					break;
				}
				case 633341826u: {
					if (name == am.aze(-1399717550)) {
						return true;
					}
					break;
				}
				case 3933747818u: {
					if (name == am.aze(-1399717617)) {
						return true;
					}
					break;
				}
				case 151291854u: {
					if (name == am.aze(-1399701938)) {
						return true;
					}
					break;
				}
				case 956250915u: {
					if (name == am.aze(-1399717606)) {
						return true;
					}
					break;
				}
				case 2340704222u: {
					if (name == am.aze(-1399701686)) {
						return true;
					}
					break;
				}
				case 1420546355u: {
					if (name == am.aze(-1399702039)) {
						return true;
					}
					break;
				}
				case 2918480805u: {
					if (name == am.aze(-1399717582)) {
						return true;
					}
					break;
				}
				case 3335332236u: {
					if (name == am.aze(-1399717058)) {
						return true;
					}
					break;
				}
				case 1545789136u: {
					if (name == am.aze(-1399623115)) {
						return true;
					}
					break;
				}
				case 1629677231u: {
					if (name == am.aze(-1399623110)) {
						return true;
					}
					break;
				}
				case 65399724u: {
					if (name == am.aze(-1399717803)) {
						return true;
					}
					break;
				}
				case 2347024801u: {
					if (name == am.aze(-1399592095)) {
						return true;
					}
					break;
				}
				case 2645672597u: {
					if (name == am.aze(-1399716493)) {
						return true;
					}
					break;
				}
				case 835243284u: {
					if (name == am.aze(-1399716467)) {
						return true;
					}
					break;
				}
				case 662290116u: {
					if (name == am.aze(-1399716451)) {
						return true;
					}
					break;
				}
				case 1958830336u: {
					if (name == am.aze(-1399717745)) {
						return true;
					}
					break;
				}
				case 2442354828u: {
					if (name == am.aze(-1399717730)) {
						return true;
					}
					break;
				}
				case 1815363873u: {
					if (name == am.aze(-1399717644)) {
						return true;
					}
					break;
				}
				case 1428414325u: {
					if (name == am.aze(-1399716644)) {
						return true;
					}
					break;
				}
				case 3739999140u: {
					if (name == am.aze(-1399716026)) {
						return true;
					}
					break;
				}
				case 3834269720u: {
					if (name == am.aze(-1399711220)) {
						return true;
					}
					break;
				}
				case 4248779197u: {
					if (name == am.aze(-1399701554)) {
						return true;
					}
					break;
				}
				case 1289912527u: {
					if (name == am.aze(-1399701537)) {
						return true;
					}
					break;
				}
				case 1317580413u: {
					if (name == am.aze(-1399701982)) {
						return true;
					}
					break;
				}
				case 3723658806u: {
					if (name == am.aze(-1399701919)) {
						return true;
					}
					break;
				}
				case 1268723927u: {
					if (name == am.aze(-1399702012)) {
						return true;
					}
					break;
				}
				case 673148245u: {
					if (name == am.aze(-1399717028)) {
						return true;
					}
					break;
				}
				case 4242345164u: {
					if (name == am.aze(-1399701985)) {
						return true;
					}
					break;
				}
				case 3929185429u: {
					if (name == am.aze(-1399717423)) {
						return true;
					}
					break;
				}
				case 3104697662u: {
					if (name == am.aze(-1399717323)) {
						return true;
					}
					break;
				}
				case 1542024555u: {
					if (name == am.aze(-1399717817)) {
						return true;
					}
					break;
				}
				case 3158412736u: {
					if (name == am.aze(-1399701923)) {
						return true;
					}
					break;
				}
				case 565819941u: {
					if (name == am.aze(-1399717672)) {
						return true;
					}
					break;
				}
				case 3813239489u: {
					if (name == am.aze(-1399716881)) {
						return true;
					}
					break;
				}
				case 3235391367u: {
					if (name == am.aze(-1399717400)) {
						return true;
					}
					break;
				}
				case 2564013673u: {
					if (name == am.aze(-1399716948)) {
						return true;
					}
					break;
				}
				case 623100287u: {
					if (name == am.aze(-1399717018)) {
						return true;
					}
					break;
				}
				case 678890682u: {
					if (name == am.aze(-1399716975)) {
						return true;
					}
					break;
				}
				case 3543355588u: {
					if (name == am.aze(-1399716903)) {
						return true;
					}
					break;
				}
				case 2059260051u: {
					if (name == am.aze(-1399717501)) {
						return true;
					}
					break;
				}
				case 1479414135u: {
					if (name == am.aze(-1399717079)) {
						return true;
					}
					break;
				}
				case 2415550777u: {
					if (name == am.aze(-1399701807)) {
						return true;
					}
					break;
				}
				case 3370894644u: {
					if (name == am.aze(-1399701820)) {
						return true;
					}
					break;
				}
				case 4219296573u: {
					if (name == am.aze(-1399717833)) {
						return true;
					}
					break;
				}
				case 3509173160u: {
					if (name == am.aze(-1399717686)) {
						return true;
					}
					break;
				}
				case 2307926317u: {
					if (name == am.aze(-1399717717)) {
						return true;
					}
					break;
				}
				case 957020405u: {
					if (name == am.aze(-1399717514)) {
						return true;
					}
					break;
				}
				case 1430640965u: {
					if (name == am.aze(-1399716998)) {
						return true;
					}
					break;
				}
				case 1134981138u: {
					if (name == am.aze(-1399717100)) {
						return true;
					}
					break;
				}
				case 4091599550u: {
					if (name == am.aze(-1399716987)) {
						return true;
					}
					break;
				}
				case 1989733269u: {
					if (name == am.aze(-1399717472)) {
						return true;
					}
					break;
				}
				case 145598445u: {
					if (name == am.aze(-1399717260)) {
						return true;
					}
					break;
				}
				case 897475096u: {
					if (name == am.aze(-1399717371)) {
						return true;
					}
					break;
				}
				case 891186786u: {
					if (name == am.aze(-1399717354)) {
						return true;
					}
					break;
				}
				case 2653089290u: {
					if (name == am.aze(-1399717299)) {
						return true;
					}
					break;
				}
				case 504376492u: {
					if (name == am.aze(-1399717276)) {
						return true;
					}
					break;
				}
				case 2940836326u: {
					if (name == am.aze(-1399717255)) {
						return true;
					}
					break;
				}
				case 668277163u: {
					if (name == am.aze(-1399717762)) {
						return true;
					}
					break;
				}
				case 1918284368u: {
					if (name == am.aze(-1399717282)) {
						return true;
					}
					break;
				}
				case 3971587521u: {
					if (name == am.aze(-1399717232)) {
						return true;
					}
					break;
				}
				case 1992519868u: {
					if (name == am.aze(-1399717215)) {
						return true;
					}
					break;
				}
				case 359542462u: {
					if (name == am.aze(-1399717198)) {
						return true;
					}
					break;
				}
				case 1133652888u: {
					if (name == am.aze(-1399717248)) {
						return true;
					}
					break;
				}
				case 776067221u: {
					if (name == am.aze(-1399717164)) {
						return true;
					}
					break;
				}
				case 1952504512u: {
					if (name == am.aze(-1399717147)) {
						return true;
					}
					break;
				}
				case 1643411194u: {
					if (name == am.aze(-1399717130)) {
						return true;
					}
					break;
				}
				case 737706244u: {
					if (name == am.aze(-1399717180)) {
						return true;
					}
					break;
				}
				case 3886196380u: {
					if (name == am.aze(-1399717106)) {
						return true;
					}
					break;
				}
				case 3179013341u: {
					if (name == am.aze(-1399717159)) {
						return true;
					}
					break;
				}
				case 1052879335u: {
					if (name == am.aze(-1399716579)) {
						return true;
					}
					break;
				}
				case 2244589370u: {
					if (name == am.aze(-1399716566)) {
						return true;
					}
					break;
				}
				case 1219821124u: {
					if (name == am.aze(-1399716545)) {
						return true;
					}
					break;
				}
				case 2988033816u: {
					if (name == am.aze(-1399716498)) {
						return true;
					}
					break;
				}
				case 2982579874u: {
					if (name == am.aze(-1399716595)) {
						return true;
					}
					break;
				}
				case 4287898693u: {
					if (name == am.aze(-1399716906)) {
						return true;
					}
					break;
				}
				case 3476087315u: {
					if (name == am.aze(-1399717722)) {
						return true;
					}
					break;
				}
				case 1509211601u: {
					if (name == am.aze(-1399716425)) {
						return true;
					}
					break;
				}
				case 769611340u: {
					if (name == am.aze(-1399716540)) {
						return true;
					}
					break;
				}
				case 3064570446u: {
					if (name == am.aze(-1399716535)) {
						return true;
					}
					break;
				}
				case 2247736168u: {
					if (name == am.aze(-1399716441)) {
						return true;
					}
					break;
				}
				case 314894352u: {
					if (name == am.aze(-1399716424)) {
						return true;
					}
					break;
				}
				case 3009669186u: {
					if (name == am.aze(-1399717002)) {
						return true;
					}
					break;
				}
				case 2918126872u: {
					if (name == am.aze(-1399717635)) {
						return true;
					}
					break;
				}
				case 3264781005u: {
					if (name == am.aze(-1399716399)) {
						return true;
					}
					break;
				}
				case 3975184120u: {
					if (name == am.aze(-1399716370)) {
						return true;
					}
					break;
				}
				case 890392770u: {
					if (name == am.aze(-1399716365)) {
						return true;
					}
					break;
				}
				case 1477407722u: {
					if (name == am.aze(-1399716810)) {
						return true;
					}
					break;
				}
				case 4186101516u: {
					if (name == am.aze(-1399716415)) {
						return true;
					}
					break;
				}
				case 543192134u: {
					if (name == am.aze(-1399716830)) {
						return true;
					}
					break;
				}
				case 1210383851u: {
					if (name == am.aze(-1399717754)) {
						return true;
					}
					break;
				}
				case 1279571504u: {
					if (name == am.aze(-1399716805)) {
						return true;
					}
					break;
				}
				case 4284375201u: {
					if (name == am.aze(-1399716739)) {
						return true;
					}
					break;
				}
				case 2305307548u: {
					if (name == am.aze(-1399716854)) {
						return true;
					}
					break;
				}
				case 1110825502u: {
					if (name == am.aze(-1399716833)) {
						return true;
					}
					break;
				}
				case 3140176888u: {
					if (name == am.aze(-1399716755)) {
						return true;
					}
					break;
				}
				case 24843125u: {
					if (name == am.aze(-1399716687)) {
						return true;
					}
					break;
				}
				case 735246240u: {
					if (name == am.aze(-1399716786)) {
						return true;
					}
					break;
				}
				case 3027043162u: {
					if (name == am.aze(-1399716781)) {
						return true;
					}
					break;
				}
				case 2987171172u: {
					if (name == am.aze(-1399716703)) {
						return true;
					}
					break;
				}
				case 2191266556u: {
					if (name == am.aze(-1399716928)) {
						return true;
					}
					break;
				}
				case 1961755069u: {
					if (name == am.aze(-1399716734)) {
						return true;
					}
					break;
				}
				case 3388257735u: {
					if (name == am.aze(-1399716666)) {
						return true;
					}
					break;
				}
				case 285000474u: {
					if (name == am.aze(-1399716713)) {
						return true;
					}
					break;
				}
				case 3824057764u: {
					if (name == am.aze(-1399716712)) {
						return true;
					}
					break;
				}
				case 1770775544u: {
					if (name == am.aze(-1399716661)) {
						return true;
					}
					break;
				}
				case 2369337602u: {
					if (name == am.aze(-1399716618)) {
						return true;
					}
					break;
				}
				case 1632789104u: {
					if (name == am.aze(-1399717045)) {
						return true;
					}
					break;
				}
				case 2300405747u: {
					if (name == am.aze(-1399717661)) {
						return true;
					}
					break;
				}
				case 757987505u: {
					if (name == am.aze(-1399716080)) {
						return true;
					}
					break;
				}
				case 3146566444u: {
					if (name == am.aze(-1399716063)) {
						return true;
					}
					break;
				}
				case 2223556782u: {
					if (name == am.aze(-1399716046)) {
						return true;
					}
					break;
				}
				case 2380529352u: {
					if (name == am.aze(-1399716096)) {
						return true;
					}
					break;
				}
				case 586105328u: {
					if (name == am.aze(-1399715995)) {
						return true;
					}
					break;
				}
				case 229041058u: {
					if (name == am.aze(-1399716943)) {
						return true;
					}
					break;
				}
				case 2141013364u: {
					if (name == am.aze(-1399715978)) {
						return true;
					}
					break;
				}
				// The integer passed to am.aze is the only thing that sets one case's comparison
				// text apart from another's. It is passed unchanged and is not otherwise
				// interpreted here. When copying a case to add a name, change both the label and
				// this argument. Otherwise two labels would compare against the same text, and the
				// new name's text would never be accepted.
				case 3577057898u: {
					if (name == am.aze(-1399776266)) {
						return true;
					}
					break;
				}
				case 2252740341u: {
					if (name == am.aze(-1399685051)) {
						return true;
					}
					break;
				}
				case 1136722199u: {
					if (name == am.aze(-1399782684)) {
						return true;
					}
					break;
				}
				case 3806647739u: {
					if (name == am.aze(-1399695584)) {
						return true;
					}
					break;
				}
				case 1797863402u: {
					if (name == am.aze(-1399674605)) {
						return true;
					}
					break;
				}
				case 55079499u: {
					if (name == am.aze(-1399592750)) {
						return true;
					}
					break;
				}
				case 375487463u: {
					if (name == am.aze(-1399713058)) {
						return true;
					}
					break;
				}
				case 1477452293u: {
					if (name == am.aze(-1399712629)) {
						return true;
					}
					break;
				}
				case 1023147713u: {
					if (name == am.aze(-1399711862)) {
						return true;
					}
					break;
				}
				case 2978273213u: {
					if (name == am.aze(-1399710860)) {
						return true;
					}
					break;
				}
				case 3075058468u: {
					if (name == am.aze(-1399691045)) {
						return true;
					}
					break;
				}
				case 1978013866u: {
					if (name == am.aze(-1399636869)) {
						return true;
					}
					break;
				}
				case 4037194951u: {
					if (name == am.aze(-1399710777)) {
						return true;
					}
					break;
				}
				case 706395130u: {
					if (name == am.aze(-1399692916)) {
						return true;
					}
					break;
				}
				case 1976490910u: {
					if (name == am.aze(-1399780787)) {
						return true;
					}
					break;
				}
				case 2143020712u: {
					if (name == am.aze(-1399692526)) {
						return true;
					}
					break;
				}
				case 3306744842u: {
					if (name == am.aze(-1399692632)) {
						return true;
					}
					break;
				}
				case 1474294423u: {
					if (name == am.aze(-1399692244)) {
						return true;
					}
					break;
				}
				case 1206293804u: {
					if (name == am.aze(-1399691477)) {
						return true;
					}
					break;
				}
				case 447191612u: {
					if (name == am.aze(-1399690783)) {
						return true;
					}
					break;
				}
				case 1207971090u: {
					if (name == am.aze(-1399690443)) {
						return true;
					}
					break;
				}
				case 1989698107u: {
					if (name == am.aze(-1399688721)) {
						return true;
					}
					break;
				}
				case 2392804120u: {
					if (name == am.aze(-1399690728)) {
						return true;
					}
					break;
				}
				case 2386938644u: {
					if (name == am.aze(-1399689542)) {
						return true;
					}
					break;
				}
				case 176386185u: {
					if (name == am.aze(-1399689513)) {
						return true;
					}
					break;
				}
				case 3686366637u: {
					if (name == am.aze(-1399688511)) {
						return true;
					}
					break;
				}
				case 713782943u: {
					if (name == am.aze(-1399768424)) {
						return true;
					}
					break;
				}
				case 804990920u: {
					if (name == am.aze(-1399690891)) {
						return true;
					}
					break;
				}
				case 1209251018u: {
					if (name == am.aze(-1399687356)) {
						return true;
					}
					break;
				}
				case 3615340775u: {
					if (name == am.aze(-1399690394)) {
						return true;
					}
					break;
				}
				case 3852498143u: {
					if (name == am.aze(-1399686732)) {
						return true;
					}
					break;
				}
				case 4236940919u: {
					if (name == am.aze(-1399780759)) {
						return true;
					}
					break;
				}
				case 504418323u: {
					if (name == am.aze(-1399662414)) {
						return true;
					}
					break;
				}
				case 1423488112u: {
					if (name == am.aze(-1399774174)) {
						return true;
					}
					break;
				}
				case 1569418667u: {
					if (name == am.aze(-1399697805)) {
						return true;
					}
					break;
				}
				case 2944525511u: {
					if (name == am.aze(-1399695212)) {
						return true;
					}
					break;
				}
				case 4119169637u: {
					if (name == am.aze(-1399676182)) {
						return true;
					}
					break;
				}
				case 1795259425u: {
					if (name == am.aze(-1399672214)) {
						return true;
					}
					break;
				}
				case 4272119581u: {
					if (name == am.aze(-1399668925)) {
						return true;
					}
					break;
				}
				case 1380231812u: {
					if (name == am.aze(-1399661791)) {
						return true;
					}
					break;
				}
				case 3492353034u: {
					if (name == am.aze(-1399682661)) {
						return true;
					}
					break;
				}
				case 2342265127u: {
					if (name == am.aze(-1399684823)) {
						return true;
					}
					break;
				}
				case 2850975706u: {
					if (name == am.aze(-1399659170)) {
						return true;
					}
					break;
				}
				case 924367599u: {
					if (name == am.aze(-1399661769)) {
						return true;
					}
					break;
				}
				case 2873555720u: {
					if (name == am.aze(-1399658319)) {
						return true;
					}
					break;
				}
				case 2131063274u: {
					if (name == am.aze(-1399655572)) {
						return true;
					}
					break;
				}
				case 1211516684u: {
					if (name == am.aze(-1399666134)) {
						return true;
					}
					break;
				}
				case 55276444u: {
					if (name == am.aze(-1399664250)) {
						return true;
					}
					break;
				}
				case 1213090802u: {
					if (name == am.aze(-1399662030)) {
						return true;
					}
					break;
				}
				case 3504140443u: {
					if (name == am.aze(-1399780743)) {
						return true;
					}
					break;
				}
				case 739554168u: {
					if (name == am.aze(-1399772372)) {
						return true;
					}
					break;
				}
				case 30871156u: {
					if (name == am.aze(-1399768428)) {
						return true;
					}
					break;
				}
				case 2818000361u: {
					if (name == am.aze(-1399782250)) {
						return true;
					}
					break;
				}
				case 2869993997u: {
					if (name == am.aze(-1399776712)) {
						return true;
					}
					break;
				}
				// This case and the next pass integers that are close to each other. The method
				// draws no link between neighbouring arguments, and each comparison stands alone.
				case 3143123291u: {
					if (name == am.aze(-1399664334)) {
						return true;
					}
					break;
				}
				case 2319433256u: {
					if (name == am.aze(-1399664338)) {
						return true;
					}
					break;
				}
				case 1214473898u: {
					if (name == am.aze(-1399757295)) {
						return true;
					}
					break;
				}
				case 1920514119u: {
					if (name == am.aze(-1399660643)) {
						return true;
					}
					break;
				}
				case 1702111423u: {
					if (name == am.aze(-1399753931)) {
						return true;
					}
					break;
				}
				case 1813533222u: {
					if (name == am.aze(-1399767685)) {
						return true;
					}
					break;
				}
				case 2164309140u: {
					if (name == am.aze(-1399688493)) {
						return true;
					}
					break;
				}
				case 954666857u: {
					if (name == am.aze(-1399652768)) {
						return true;
					}
					break;
				}
				case 3458160304u: {
					if (name == am.aze(-1399655403)) {
						return true;
					}
					break;
				}
				case 1135433081u: {
					if (name == am.aze(-1399659938)) {
						return true;
					}
					break;
				}
				case 1829186189u: {
					if (name == am.aze(-1399675031)) {
						return true;
					}
					break;
				}
				case 2976845991u: {
					if (name == am.aze(-1399671491)) {
						return true;
					}
					break;
				}
				case 246031843u: {
					if (name == am.aze(-1399679718)) {
						return true;
					}
					break;
				}
				case 893954450u: {
					if (name == am.aze(-1399783065)) {
						return true;
					}
					break;
				}
				case 3253401229u: {
					if (name == am.aze(-1399696590)) {
						return true;
					}
					break;
				}
				case 3304671587u: {
					if (name == am.aze(-1399696725)) {
						return true;
					}
					break;
				}
				case 821721083u: {
					if (name == am.aze(-1399695960)) {
						return true;
					}
					break;
				}
				case 2879007468u: {
					if (name == am.aze(-1399696687)) {
						return true;
					}
					break;
				}
				case 2599823278u: {
					if (name == am.aze(-1399696393)) {
						return true;
					}
					break;
				}
				case 2885211357u: {
					if (name == am.aze(-1399769803)) {
						return true;
					}
					break;
				}
				case 4149348563u: {
					if (name == am.aze(-1399681242)) {
						return true;
					}
					break;
				}
				case 1149765162u: {
					if (name == am.aze(-1399660658)) {
						return true;
					}
					break;
				}
				case 716115841u: {
					if (name == am.aze(-1399662720)) {
						return true;
					}
					break;
				}
				case 2127186462u: {
					if (name == am.aze(-1399666472)) {
						return true;
					}
					break;
				}
				case 3453231327u: {
					if (name == am.aze(-1399668762)) {
						return true;
					}
					break;
				}
				case 849065631u: {
					if (name == am.aze(-1399697332)) {
						return true;
					}
					break;
				}
				case 759730132u: {
					if (name == am.aze(-1399696381)) {
						return true;
					}
					break;
				}
				case 2889194853u: {
					if (name == am.aze(-1399696804)) {
						return true;
					}
					break;
				}
				case 3134984681u: {
					if (name == am.aze(-1399676792)) {
						return true;
					}
					break;
				}
				case 3485989871u: {
					if (name == am.aze(-1399697892)) {
						return true;
					}
					break;
				}
				case 2219818903u: {
					if (name == am.aze(-1399710002)) {
						return true;
					}
					break;
				}
				case 3848288996u: {
					if (name == am.aze(-1399690743)) {
						return true;
					}
					break;
				}
				case 2632123291u: {
					if (name == am.aze(-1399757900)) {
						return true;
					}
					break;
				}
				case 394605889u: {
					if (name == am.aze(-1399675879)) {
						return true;
					}
					break;
				}
				case 583986249u: {
					if (name == am.aze(-1399675835)) {
						return true;
					}
					break;
				}
				case 2025653206u: {
					if (name == am.aze(-1399669758)) {
						return true;
					}
					break;
				}
				case 1809966536u: {
					if (name == am.aze(-1399659228)) {
						return true;
					}
					break;
				}
				case 3688814324u: {
					if (name == am.aze(-1399776286)) {
						return true;
					}
					break;
				}
				case 1771842946u: {
					if (name == am.aze(-1399660636)) {
						return true;
					}
					break;
				}
				case 3276655538u: {
					if (name == am.aze(-1399773242)) {
						return true;
					}
					break;
				}
				case 738042936u: {
					if (name == am.aze(-1399665780)) {
						return true;
					}
					break;
				}
				case 614805985u: {
					if (name == am.aze(-1399660727)) {
						return true;
					}
					break;
				}
				case 1379614481u: {
					if (name == am.aze(-1399773205)) {
						return true;
					}
					break;
				}
				case 1330461687u: {
					if (name == am.aze(-1399669495)) {
						return true;
					}
					break;
				}
				case 2701713282u: {
					if (name == am.aze(-1399666436)) {
						return true;
					}
					break;
				}
				case 2907980824u: {
					if (name == am.aze(-1399591766)) {
						return true;
					}
					break;
				}
				case 2633020069u: {
					if (name == am.aze(-1399681966)) {
						return true;
					}
					break;
				}
				case 1665070261u: {
					if (name == am.aze(-1399773650)) {
						return true;
					}
					break;
				}
				case 3684493371u: {
					if (name == am.aze(-1399673930)) {
						return true;
					}
					break;
				}
				case 1377310857u: {
					if (name == am.aze(-1399778374)) {
						return true;
					}
					break;
				}
				case 3846717740u: {
					if (name == am.aze(-1399660790)) {
						return true;
					}
					break;
				}
				case 2604231389u: {
					if (name == am.aze(-1399773744)) {
						return true;
					}
					break;
				}
				case 3080070398u: {
					if (name == am.aze(-1399670970)) {
						return true;
					}
					break;
				}
				case 319898229u: {
					if (name == am.aze(-1399654854)) {
						return true;
					}
					break;
				}
				case 3715457417u: {
					if (name == am.aze(-1399654816)) {
						return true;
					}
					break;
				}
				case 219569823u: {
					if (name == am.aze(-1399696555)) {
						return true;
					}
					break;
				}
				case 1766083233u: {
					if (name == am.aze(-1399696449)) {
						return true;
					}
					break;
				}
				case 2656709965u: {
					if (name == am.aze(-1399696410)) {
						return true;
					}
					break;
				}
				case 967232706u: {
					if (name == am.aze(-1399696502)) {
						return true;
					}
					break;
				}
				case 671522156u: {
					if (name == am.aze(-1399696480)) {
						return true;
					}
					break;
				}
				case 3772216453u: {
					if (name == am.aze(-1399654762)) {
						return true;
					}
					break;
				}
				case 1413975209u: {
					if (name == am.aze(-1399697031)) {
						return true;
					}
					break;
				}
				case 3103714051u: {
					if (name == am.aze(-1399773229)) {
						return true;
					}
					break;
				}
				case 480826037u: {
					if (name == am.aze(-1399674022)) {
						return true;
					}
					break;
				}
				case 327688759u: {
					if (name == am.aze(-1399778386)) {
						return true;
					}
					break;
				}
				case 1159871076u: {
					if (name == am.aze(-1399782087)) {
						return true;
					}
					break;
				}
				case 925952886u: {
					if (name == am.aze(-1399663365)) {
						return true;
					}
					break;
				}
				case 1158323623u: {
					if (name == am.aze(-1399663429)) {
						return true;
					}
					break;
				}
				case 922304124u: {
					if (name == am.aze(-1399663443)) {
						return true;
					}
					break;
				}
				case 53325278u: {
					if (name == am.aze(-1399693764)) {
						return true;
					}
					break;
				}
				case 17254111u: {
					if (name == am.aze(-1399693363)) {
						return true;
					}
					break;
				}
				case 49676516u: {
					if (name == am.aze(-1399693327)) {
						return true;
					}
					break;
				}
				case 295320149u: {
					if (name == am.aze(-1399693556)) {
						return true;
					}
					break;
				}
				case 1466648737u: {
					if (name == am.aze(-1399694129)) {
						return true;
					}
					break;
				}
				case 158141983u: {
					if (name == am.aze(-1399694095)) {
						return true;
					}
					break;
				}
				case 1487098957u: {
					if (name == am.aze(-1399694097)) {
						return true;
					}
					break;
				}
				// Cases near the end are checked exactly like those at the top. Position in the
				// switch gives no priority, so a name listed late is accepted just as surely as
				// one listed first.
				case 2844202186u: {
					if (name == am.aze(-1399697079)) {
						return true;
					}
					break;
				}
				case 2111105165u: {
					if (name == am.aze(-1399659841)) {
						return true;
					}
					break;
				}
				case 1800112081u: {
					if (name == am.aze(-1399659817)) {
						return true;
					}
					break;
				}
				case 1562518464u: {
					if (name == am.aze(-1399659800)) {
						return true;
					}
					break;
				}
				case 1798537963u: {
					if (name == am.aze(-1399659877)) {
						return true;
					}
					break;
				}
				case 3896403619u: {
					if (name == am.aze(-1399662756)) {
						return true;
					}
					break;
				}
				case 4195590642u: {
					if (name == am.aze(-1399662831)) {
						return true;
					}
					break;
				}
				case 4028358905u: {
					if (name == am.aze(-1399662846)) {
						return true;
					}
					break;
				}
				case 3024840459u: {
					if (name == am.aze(-1399693742)) {
						return true;
					}
					break;
				}
				case 3060808458u: {
					if (name == am.aze(-1399693723)) {
						return true;
					}
					break;
				}
				case 3162018625u: {
					if (name == am.aze(-1399693816)) {
						return true;
					}
					break;
				}
				case 4140848382u: {
					if (name == am.aze(-1399693427)) {
						return true;
					}
					break;
				}
				case 672389792u: {
					if (name == am.aze(-1399693503)) {
						return true;
					}
					break;
				}
				case 4137302788u: {
					if (name == am.aze(-1399693454)) {
						return true;
					}
					break;
				}
			}
			// Reached in two ways. Either the name's hash matched no label, or it matched a label
			// but the name differed from that case's text. Both count as not recognized, and there
			// is no separate result for the hash-only match.
			return false;
		}
	}
}
