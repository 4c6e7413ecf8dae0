/*
 * Decides whether a string belongs to a fixed set of names, each produced by calling al.bmp with
 * its own integer argument. IsKnownName computes az.ComputeStringHash of the input once. A switch
 * on that value then picks at most one candidate, and the ordinal == operator confirms the match.
 * A match returns true at once, and a missing label or a failed comparison both reach the single
 * return false after the switch. The method is static and reads no fields of the class, so it
 * needs no setup and no particular call order.
 */
using System;

namespace WebAlvetor.ABCpdf13.Internal.PdfA
{
    internal partial class PdfAValidator : PdfValidator
    {
        /// <summary>
        /// Answers true only when name equals the one candidate string in the section that
        /// az.ComputeStringHash(name) selects. It answers false in the two other outcomes: the hash
        /// matches no case label, or it matches one but the strings differ. It is private and
        /// static, so only this partial class can reach it, and it works without an instance.
        /// Boolean and String come in through using System and are the same types as bool and
        /// string.
        /// </summary>
        private static Boolean IsKnownName(String name)
        {
            // This value is the only switch key, so each case label must equal exactly what this
            // call returns for the candidate compared in that section; a label computed any other
            // way leaves its candidate unreachable. Labels such as 3880311349u exceed
            // Int32.MaxValue, 2147483647, so the type returned here must be able to hold them, or
            // those labels would not compile against it. The hash is computed for every input,
            // including inputs that turn out to match nothing.
            var hash = az.ComputeStringHash(name);
            // The switch goes directly to the single section whose label equals hash, so one call
            // makes at most one string comparison, however many sections exist. When no label
            // equals hash, no section runs and control goes straight to the return false after the
            // switch. Section order never changes the result, because C# rejects duplicate labels
            // and every section here ends in return or break.
            switch (hash)
            {
                // The u suffix types this literal as uint. Read as a signed 32-bit number, the
                // same bits would be 3880311349 − 4294967296 = −414655947. So labels above
                // 2147483647 rely on hash being unsigned or of a wider type; they could never
                // equal a signed 32-bit value.
                case 3880311349u:
                    // The hash only narrows the choice to one candidate: distinct strings can
                    // share a hash value, so the input still has to be confirmed. String ==
                    // compares ordinally and case-sensitively, character by character. An input
                    // that differs from the candidate only in letter case, or by an extra trailing
                    // space, fails here and gets no match from this section.
                    if (name == al.bmp(1753048728))
                    {
                        // Returning here ends the method at once: no other section is examined and
                        // the return false after the switch is not reached, so this single
                        // successful comparison decides the result.
                        return true;
                    }
                    // C# forbids control from running off the end of one section into the next, so
                    // this break is required after a failed comparison. It leads straight to the
                    // return false after the switch, since a hash value selects at most one
                    // section and there is nothing else to try.
                    break;
                // 1695058924 is no greater than 2147483647, so it is written without a suffix as
                // an int literal. Being a non-negative constant, it converts implicitly to the
                // type of hash. At run time it behaves exactly like the u-suffixed labels.
                case 1695058924:
                    // For an input whose hash is 1695058924, this is the only comparison made. If
                    // the input equals the string al.bmp returns for 1753048836, the result is
                    // true. Otherwise break leaves the switch and the result is false, even if the
                    // input would equal a candidate tested in some other section.
                    if (name == al.bmp(1753048836))
                    {
                        return true;
                    }
                    break;
                // One label carries one candidate here. Suppose a new name hashes to a value
                // already in use, such as 1635096235. A second case 1635096235 cannot be written,
                // because C# rejects duplicate labels. Both comparisons would then have to share
                // this section, for example joined with ||, or one of the two names could never be
                // accepted.
                case 1635096235:
                    if (name == al.bmp(1753048754))
                    {
                        return true;
                    }
                    break;
                // The candidate is obtained by evaluating al.bmp(1753048812) each time control
                // reaches this section, not read from a stored field, so the comparison uses
                // whatever string that call yields at that moment. Inputs whose hash is not
                // 191953694 never cause this call.
                case 191953694:
                    if (name == al.bmp(1753048812))
                    {
                        return true;
                    }
                    break;
                // Deleting a section such as this one stops only its own candidate from being
                // recognized. Inputs hashing to 1323692662 would then find no label and get false,
                // while every other section behaves as before, since sections share nothing beyond
                // name and hash.
                case 1323692662:
                    if (name == al.bmp(1753048868))
                    {
                        return true;
                    }
                    break;
                // Suppose two different inputs both hash to 1496468486. Both arrive here, yet only
                // the one equal to al.bmp(1753048883) returns true; the other breaks out to false.
                // This is why the string comparison cannot be dropped in favor of the hash test
                // alone.
                case 1496468486:
                    if (name == al.bmp(1753048883))
                    {
                        return true;
                    }
                    break;
                // 4149934955u lies in the upper half of the unsigned 32-bit range, from 2147483648
                // to 4294967295. Unsuffixed and u-suffixed labels can share this switch only
                // because the hash type covers both halves.
                case 4149934955u:
                    if (name == al.bmp(1753048783))
                    {
                        return true;
                    }
                    break;
                // 4279247785 is below 4294967295, the largest uint value, so the literal is valid.
                // As a signed 32-bit number it would be −15719511, another reason the hash must
                // not be narrowed to int before the switch.
                case 4279247785u:
                    if (name == al.bmp(1753048707))
                    {
                        return true;
                    }
                    break;
                // Sections depend neither on each other nor on their position. A new section may
                // therefore go anywhere in the switch, provided its label is not already in use
                // and it ends in return or break, as this one does.
                case 894689925:
                    if (name == al.bmp(1753045608))
                    {
                        return true;
                    }
                    break;
                // Only inputs with hash 682707277 are checked against al.bmp(1753045628). An input
                // equal to that candidate but arriving with some other hash value could not be
                // accepted here. That is why each label has to be derived from the candidate in
                // its own section and not chosen freely.
                case 682707277:
                    if (name == al.bmp(1753045628))
                    {
                        return true;
                    }
                    break;
                // Hash 4043461479 routes an input here. Equality with al.bmp(1753045569) returns
                // true. An input that merely shares the hash leaves through break and ends at
                // return false; it never runs into the section for 2311128273 that follows.
                case 4043461479u:
                    if (name == al.bmp(1753045569))
                    {
                        return true;
                    }
                    break;
                case 2311128273u:
                    if (name == al.bmp(1753045584))
                    {
                        return true;
                    }
                    break;
                case 4083465535u:
                    if (name == al.bmp(1753045665))
                    {
                        return true;
                    }
                    break;
                case 1979316826:
                    if (name == al.bmp(1753045682))
                    {
                        return true;
                    }
                    break;
                case 3954272004u:
                    if (name == al.bmp(1753045636))
                    {
                        return true;
                    }
                    break;
                // The two numbers in a section play different roles. 754422239 is compared with
                // hash to select the section, while 1753045279 is only passed to al.bmp to obtain
                // the candidate. Changing one without the other makes the section compare against
                // a string whose hash no longer matches its label.
                case 754422239:
                    if (name == al.bmp(1753045279))
                    {
                        return true;
                    }
                    break;
                case 3635413314u:
                    if (name == al.bmp(1753045733))
                    {
                        return true;
                    }
                    break;
                // Provided az.ComputeStringHash gives equal strings equal values, an input equal
                // to the candidate from al.bmp(1753045749) carries that candidate's own hash. If
                // that hash were not 3076032687, no input could pass both tests in this section,
                // and the section would always end in break.
                case 3076032687u:
                    if (name == al.bmp(1753045749))
                    {
                        return true;
                    }
                    break;
                case 4018823297u:
                    if (name == al.bmp(1753045698))
                    {
                        return true;
                    }
                    break;
                case 3299722869u:
                    if (name == al.bmp(1753045717))
                    {
                        return true;
                    }
                    break;
                case 3220866424u:
                    if (name == al.bmp(1753045720))
                    {
                        return true;
                    }
                    break;
                case 2385508033u:
                    if (name == al.bmp(1753045804))
                    {
                        return true;
                    }
                    break;
                // An input with hash 2580104964 has this section as its one and only chance of
                // acceptance. If it differs from al.bmp(1753045809), no earlier or later section
                // is consulted and false is returned.
                case 2580104964u:
                    if (name == al.bmp(1753045809))
                    {
                        return true;
                    }
                    break;
                case 3413371114u:
                    if (name == al.bmp(1753045762))
                    {
                        return true;
                    }
                    break;
                case 2339366755u:
                    if (name == al.bmp(1753045782))
                    {
                        return true;
                    }
                    break;
                case 3123124719u:
                    if (name == al.bmp(1753045789))
                    {
                        return true;
                    }
                    break;
                case 3190065193u:
                    if (name == al.bmp(1753045859))
                    {
                        return true;
                    }
                    break;
                case 2290484163u:
                    if (name == al.bmp(1753045865))
                    {
                        return true;
                    }
                    break;
                // The == operator accepts a null operand without throwing, so the comparisons in
                // this and every other section cannot fail on a null name. How a null name behaves
                // therefore depends on az.ComputeStringHash, which runs before any section is
                // chosen.
                case 795473317:
                    if (name == al.bmp(1753045885))
                    {
                        return true;
                    }
                    break;
                case 2931049365u:
                    if (name == al.bmp(1753045824))
                    {
                        return true;
                    }
                    break;
                case 3392145323u:
                    if (name == al.bmp(1753045847))
                    {
                        return true;
                    }
                    break;
                case 897821950:
                    if (name == al.bmp(1753045853))
                    {
                        return true;
                    }
                    break;
                case 3573187696u:
                    if (name == al.bmp(1753045921))
                    {
                        return true;
                    }
                    break;
                // A name equal to al.bmp(1753045941) with hash 371617621 passes here and returns
                // true. A name with the same hash but any other content, even one character
                // shorter or longer, gets false after break.
                case 371617621:
                    if (name == al.bmp(1753045941))
                    {
                        return true;
                    }
                    break;
                case 1233024316:
                    if (name == al.bmp(1753045944))
                    {
                        return true;
                    }
                    break;
                case 68538398:
                    if (name == al.bmp(1753045900))
                    {
                        return true;
                    }
                    break;
                // A section can be checked on its own: az.ComputeStringHash applied to the string
                // from al.bmp(1753045916) must give 560682936. If it does, the section accepts
                // exactly that string. If it does not, the section accepts nothing, given that
                // equal strings hash equally, because no input can both equal the candidate and
                // carry a different hash.
                case 560682936:
                    if (name == al.bmp(1753045916))
                    {
                        return true;
                    }
                    break;
                case 796199151:
                    if (name == al.bmp(1753045987))
                    {
                        return true;
                    }
                    break;
                case 1355287449:
                    if (name == al.bmp(1753046007))
                    {
                        return true;
                    }
                    break;
                case 114665541:
                    if (name == al.bmp(1753046009))
                    {
                        return true;
                    }
                    break;
                case 1462048136:
                    if (name == al.bmp(1753045960))
                    {
                        return true;
                    }
                    break;
                // Hash 3289118412 selects the candidate al.bmp(1752958504). Each section tests by
                // full equality only, never by prefix or containment, so an input that merely
                // starts or ends with the candidate text is rejected.
                case 3289118412u:
                    if (name == al.bmp(1752958504))
                    {
                        return true;
                    }
                    break;
                // Hash 3339451269 leads here. The only input accepted is the string returned by
                // al.bmp(1752962084); every other input with this hash returns false through the
                // break below.
                case 3339451269u:
                    if (name == al.bmp(1752962084))
                    {
                        return true;
                    }
                    break;
                case 3322673650u:
                    if (name == al.bmp(1752968060))
                    {
                        return true;
                    }
                    break;
                case 3238785555u:
                    if (name == al.bmp(1752967835))
                    {
                        return true;
                    }
                    break;
                case 3222007936u:
                    if (name == al.bmp(1752967819))
                    {
                        return true;
                    }
                    break;
                case 3272340793u:
                    if (name == al.bmp(1752982315))
                    {
                        return true;
                    }
                    break;
                case 3255563174u:
                    if (name == al.bmp(1752988259))
                    {
                        return true;
                    }
                    break;
                // An empty name follows the same route as any other input. Its hash picks a
                // section if a label matches, and the name is accepted only where the candidate in
                // that section is also empty.
                case 3440116983u:
                    if (name == al.bmp(1752969344))
                    {
                        return true;
                    }
                    break;
                case 3423339364u:
                    if (name == al.bmp(1752967400))
                    {
                        return true;
                    }
                    break;
                case 3473672221u:
                    if (name == al.bmp(1753004137))
                    {
                        return true;
                    }
                    break;
                case 3456894602u:
                    if (name == al.bmp(1752964085))
                    {
                        return true;
                    }
                    break;
                case 3373006507u:
                    if (name == al.bmp(1753012949))
                    {
                        return true;
                    }
                    break;
                // == returns false, without throwing, when one side is null and the other is not.
                // So a null result from al.bmp(1752968052) would make this section reject every
                // non-null input whose hash is 3356228888.
                case 3356228888u:
                    if (name == al.bmp(1752968052))
                    {
                        return true;
                    }
                    break;
                case 3406561745u:
                    if (name == al.bmp(1752967408))
                    {
                        return true;
                    }
                    break;
                case 3389784126u:
                    if (name == al.bmp(1752967447))
                    {
                        return true;
                    }
                    break;
                // The method returns as soon as a comparison succeeds. A candidate written into
                // two sections would be accepted only by the section its hash selects; the other
                // copy could never be reached, since one hash selects one section.
                case 3574337935u:
                    if (name == al.bmp(1752981329))
                    {
                        return true;
                    }
                    break;
                case 3557560316u:
                    if (name == al.bmp(1753016513))
                    {
                        return true;
                    }
                    break;
                case 3607893173u:
                    if (name == al.bmp(1752958602))
                    {
                        return true;
                    }
                    break;
                case 3591115554u:
                    if (name == al.bmp(1752957606))
                    {
                        return true;
                    }
                    break;
                case 3507227459u:
                    if (name == al.bmp(1752970768))
                    {
                        return true;
                    }
                    break;
                case 3490449840u:
                    if (name == al.bmp(1752967907))
                    {
                        return true;
                    }
                    break;
                case 3540782697u:
                    if (name == al.bmp(1752970776))
                    {
                        return true;
                    }
                    break;
                case 3524005078u:
                    if (name == al.bmp(1752963052))
                    {
                        return true;
                    }
                    break;
                case 3708558887u:
                    if (name == al.bmp(1752967827))
                    {
                        return true;
                    }
                    break;
                case 3691781268u:
                    if (name == al.bmp(1752991130))
                    {
                        return true;
                    }
                    break;
                case 3742114125u:
                    if (name == al.bmp(1753022112))
                    {
                        return true;
                    }
                    break;
                // 620553930 is an unsuffixed label placed among u-suffixed ones. Mixing the two
                // forms in one switch is fine, since each constant converts to the hash type and
                // only its value matters when a section is chosen.
                case 620553930:
                    if (name == al.bmp(1753045969))
                    {
                        return true;
                    }
                    break;
                case 1863842679:
                    if (name == al.bmp(1753045039))
                    {
                        return true;
                    }
                    break;
                case 2034236439:
                    if (name == al.bmp(1753045055))
                    {
                        return true;
                    }
                    break;
                // Accepting a further name needs two pieces: its value from az.ComputeStringHash,
                // used as a new label like 2574792601u here, and an equality test against that
                // same name. Having one piece without the other leaves the name rejected.
                case 2574792601u:
                    if (name == al.bmp(1753045002))
                    {
                        return true;
                    }
                    break;
                case 889043645:
                    if (name == al.bmp(1753045016))
                    {
                        return true;
                    }
                    break;
                case 2422782770u:
                    if (name == al.bmp(1753048666))
                    {
                        return true;
                    }
                    break;
                // For hash 3826002220 the comparison is with al.bmp(1752991430). The u suffix
                // here, as on the other labels above 2147483647, affects only the literal's type;
                // it does not change which inputs match.
                case 3826002220u:
                    if (name == al.bmp(1752991430))
                    {
                        return true;
                    }
                    break;
                case 3876335077u:
                    if (name == al.bmp(1752963036))
                    {
                        return true;
                    }
                    break;
                case 3859557458u:
                    if (name == al.bmp(1752962956))
                    {
                        return true;
                    }
                    break;
                case 3775669363u:
                    if (name == al.bmp(1752961636))
                    {
                        return true;
                    }
                    break;
                case 3758891744u:
                    if (name == al.bmp(1753045113))
                    {
                        return true;
                    }
                    break;
                case 3809224601u:
                    if (name == al.bmp(1752962092))
                    {
                        return true;
                    }
                    break;
                case 3792446982u:
                    if (name == al.bmp(1752961608))
                    {
                        return true;
                    }
                    break;
                case 3977000791u:
                    if (name == al.bmp(1752963044))
                    {
                        return true;
                    }
                    break;
                case 3960223172u:
                    if (name == al.bmp(1753004153))
                    {
                        return true;
                    }
                    break;
                // When an input's hash is 4010556029, the result is decided solely by comparing it
                // with al.bmp(1753004145). Equal gives true; unequal gives false after the break,
                // with no further work.
                case 4010556029u:
                    if (name == al.bmp(1753004145))
                    {
                        return true;
                    }
                    break;
                case 3993778410u:
                    if (name == al.bmp(1752963886))
                    {
                        return true;
                    }
                    break;
                case 3909890315u:
                    if (name == al.bmp(1752962948))
                    {
                        return true;
                    }
                    break;
                case 3893112696u:
                    if (name == al.bmp(1752963004))
                    {
                        return true;
                    }
                    break;
                case 3943445553u:
                    if (name == al.bmp(1752962108))
                    {
                        return true;
                    }
                    break;
                case 3926667934u:
                    if (name == al.bmp(1753045057))
                    {
                        return true;
                    }
                    break;
                case 4111221743u:
                    if (name == al.bmp(1753045065))
                    {
                        return true;
                    }
                    break;
                case 4094444124u:
                    if (name == al.bmp(1753004097))
                    {
                        return true;
                    }
                    break;
                // The hash is tested before the string because an integer comparison rules out
                // every section but one at once. The equality against al.bmp(1752991486) then runs
                // only for inputs whose hash is 4144776981.
                case 4144776981u:
                    if (name == al.bmp(1752991486))
                    {
                        return true;
                    }
                    break;
                case 4127999362u:
                    if (name == al.bmp(1752962100))
                    {
                        return true;
                    }
                    break;
                case 4044111267u:
                    if (name == al.bmp(1753045073))
                    {
                        return true;
                    }
                    break;
                case 4027333648u:
                    if (name == al.bmp(1753045081))
                    {
                        return true;
                    }
                    break;
                case 4077666505u:
                    if (name == al.bmp(1752962964))
                    {
                        return true;
                    }
                    break;
                case 4060888886u:
                    if (name == al.bmp(1753004129))
                    {
                        return true;
                    }
                    break;
                // 4245442695u is compared only for exact equality. No range or ordering of labels
                // is relied on, so arranging sections by value or in any other sequence would give
                // the same result for every input.
                case 4245442695u:
                    if (name == al.bmp(1753000585))
                    {
                        return true;
                    }
                    break;
                case 4228665076u:
                    if (name == al.bmp(1752962972))
                    {
                        return true;
                    }
                    break;
                case 4278997933u:
                    if (name == al.bmp(1753045153))
                    {
                        return true;
                    }
                    break;
                case 3224209225u:
                    if (name == al.bmp(1753045161))
                    {
                        return true;
                    }
                    break;
                case 1991736602:
                    if (name == al.bmp(1753045177))
                    {
                        return true;
                    }
                    break;
                // 5724138 is a small value but as valid a label as any other; any number the hash
                // can return may serve. What decides acceptance is still the string test against
                // al.bmp(1753045135).
                case 5724138:
                    if (name == al.bmp(1753045135))
                    {
                        return true;
                    }
                    break;
                // A candidate appears only through its al.bmp argument, here 1753045148. Searching
                // for that argument, not for the label 1149122518, finds where a particular
                // candidate is tested.
                case 1149122518:
                    if (name == al.bmp(1753045148))
                    {
                        return true;
                    }
                    break;
                case 3902055289u:
                    if (name == al.bmp(1753045452))
                    {
                        return true;
                    }
                    break;
                case 2151469755u:
                    if (name == al.bmp(1753045390))
                    {
                        return true;
                    }
                    break;
                case 814788611:
                    if (name == al.bmp(1753045395))
                    {
                        return true;
                    }
                    break;
                case 2165009602u:
                    if (name == al.bmp(1753048686))
                    {
                        return true;
                    }
                    break;
                // Nothing in this section records that a match occurred; the true returned here is
                // the method's only output. A caller therefore learns that the name is known, but
                // not which section, here the one for hash 4075356123, accepted it.
                case 4075356123u:
                    if (name == al.bmp(1753048840))
                    {
                        return true;
                    }
                    break;
                case 3242461418u:
                    if (name == al.bmp(1753045437))
                    {
                        return true;
                    }
                    break;
                case 2934105817u:
                    if (name == al.bmp(1753045289))
                    {
                        return true;
                    }
                    break;
                case 2218771011u:
                    if (name == al.bmp(1753045200))
                    {
                        return true;
                    }
                    break;
                case 193619472:
                    if (name == al.bmp(1753045332))
                    {
                        return true;
                    }
                    break;
                case 936329221:
                    if (name == al.bmp(1753045408))
                    {
                        return true;
                    }
                    break;
                case 4160372143u:
                    if (name == al.bmp(1753048219))
                    {
                        return true;
                    }
                    break;
                // Hash 633341826 maps here and 3933747818 maps to the next section. An input
                // belongs to exactly one of them or to neither, because one value cannot equal two
                // different labels.
                case 633341826:
                    if (name == al.bmp(1753048689))
                    {
                        return true;
                    }
                    break;
                case 3933747818u:
                    if (name == al.bmp(1753048618))
                    {
                        return true;
                    }
                    break;
                case 151291854:
                    if (name == al.bmp(1753045357))
                    {
                        return true;
                    }
                    break;
                case 956250915:
                    if (name == al.bmp(1753048633))
                    {
                        return true;
                    }
                    break;
                case 2340704222u:
                    if (name == al.bmp(1753045097))
                    {
                        return true;
                    }
                    break;
                case 1420546355:
                    if (name == al.bmp(1753045652))
                    {
                        return true;
                    }
                    break;
                case 2918480805u:
                    if (name == al.bmp(1753045457))
                    {
                        return true;
                    }
                    break;
                // If az.ComputeStringHash ever returned different values, labels such as
                // 3335332236 would stop matching their candidates, and every input would end at
                // return false. The labels and the hash function have to stay in step.
                case 3335332236u:
                    if (name == al.bmp(1753049053))
                    {
                        return true;
                    }
                    break;
                case 1545789136:
                    if (name == al.bmp(1752962256))
                    {
                        return true;
                    }
                    break;
                case 1629677231:
                    if (name == al.bmp(1752962265))
                    {
                        return true;
                    }
                    break;
                case 65399724:
                    if (name == al.bmp(1753048944))
                    {
                        return true;
                    }
                    break;
                case 2347024801u:
                    if (name == al.bmp(1752992780))
                    {
                        return true;
                    }
                    break;
                case 2645672597u:
                    if (name == al.bmp(1753047582))
                    {
                        return true;
                    }
                    break;
                case 835243284:
                    if (name == al.bmp(1753047720))
                    {
                        return true;
                    }
                    break;
                case 662290116:
                    if (name == al.bmp(1753047736))
                    {
                        return true;
                    }
                    break;
                case 1958830336:
                    if (name == al.bmp(1753049002))
                    {
                        return true;
                    }
                    break;
                case 2442354828u:
                    if (name == al.bmp(1753049021))
                    {
                        return true;
                    }
                    break;
                case 1815363873:
                    if (name == al.bmp(1753048979))
                    {
                        return true;
                    }
                    break;
                // Hash 1428414325 picks this section, and an input equal to al.bmp(1753048059)
                // returns true. A different input sharing that hash is turned away here and cannot
                // succeed later, because once break runs the only remaining statement is return
                // false.
                case 1428414325:
                    if (name == al.bmp(1753048059))
                    {
                        return true;
                    }
                    break;
                case 3739999140u:
                    if (name == al.bmp(1753047141))
                    {
                        return true;
                    }
                    break;
                case 3834269720u:
                    if (name == al.bmp(1753054507))
                    {
                        return true;
                    }
                    break;
                case 4248779197u:
                    if (name == al.bmp(1753045229))
                    {
                        return true;
                    }
                    break;
                case 1289912527:
                    if (name == al.bmp(1753045242))
                    {
                        return true;
                    }
                    break;
                case 1317580413:
                    if (name == al.bmp(1753045185))
                    {
                        return true;
                    }
                    break;
                case 3723658806u:
                    if (name == al.bmp(1753045260))
                    {
                        return true;
                    }
                    break;
                case 1268723927:
                    if (name == al.bmp(1753045283))
                    {
                        return true;
                    }
                    break;
                case 673148245:
                    if (name == al.bmp(1753048187))
                    {
                        return true;
                    }
                    break;
                case 4242345164u:
                    if (name == al.bmp(1753045306))
                    {
                        return true;
                    }
                    break;
                // String == compares contents, not references. An input built at run time, for
                // instance by concatenation or by parsing a file, matches the candidate from
                // al.bmp(1753048828) whenever its characters are the same.
                case 3929185429u:
                    if (name == al.bmp(1753048828))
                    {
                        return true;
                    }
                    break;
                case 3104697662u:
                    if (name == al.bmp(1753048272))
                    {
                        return true;
                    }
                    break;
                case 1542024555:
                    if (name == al.bmp(1753048930))
                    {
                        return true;
                    }
                    break;
                case 3158412736u:
                    if (name == al.bmp(1753045368))
                    {
                        return true;
                    }
                    break;
                case 565819941:
                    if (name == al.bmp(1753049031))
                    {
                        return true;
                    }
                    break;
                case 3813239489u:
                    if (name == al.bmp(1753048202))
                    {
                        return true;
                    }
                    break;
                case 3235391367u:
                    if (name == al.bmp(1753048727))
                    {
                        return true;
                    }
                    break;
                case 2564013673u:
                    if (name == al.bmp(1753048139))
                    {
                        return true;
                    }
                    break;
                case 623100287:
                    if (name == al.bmp(1753048069))
                    {
                        return true;
                    }
                    break;
                case 678890682:
                    if (name == al.bmp(1753048252))
                    {
                        return true;
                    }
                    break;
                case 3543355588u:
                    if (name == al.bmp(1753048260))
                    {
                        return true;
                    }
                    break;
                // The comparison is ordinal and ignores the current culture, so for hash
                // 2059260051 the outcome against al.bmp(1753048750) is the same under every
                // culture setting.
                case 2059260051:
                    if (name == al.bmp(1753048750))
                    {
                        return true;
                    }
                    break;
                case 1479414135:
                    if (name == al.bmp(1753049044))
                    {
                        return true;
                    }
                    break;
                case 2415550777u:
                    if (name == al.bmp(1753045500))
                    {
                        return true;
                    }
                    break;
                case 3370894644u:
                    if (name == al.bmp(1753045475))
                    {
                        return true;
                    }
                    break;
                case 4219296573u:
                    if (name == al.bmp(1753048786))
                    {
                        return true;
                    }
                    break;
                case 3509173160u:
                    if (name == al.bmp(1753049065))
                    {
                        return true;
                    }
                    break;
                case 2307926317u:
                    if (name == al.bmp(1753048918))
                    {
                        return true;
                    }
                    break;
                case 957020405:
                    if (name == al.bmp(1753048597))
                    {
                        return true;
                    }
                    break;
                case 1430640965:
                    if (name == al.bmp(1753048089))
                    {
                        return true;
                    }
                    break;
                case 1134981138:
                    if (name == al.bmp(1753048115))
                    {
                        return true;
                    }
                    break;
                case 4091599550u:
                    if (name == al.bmp(1753048224))
                    {
                        return true;
                    }
                    break;
                // == does not normalize Unicode. An input that spells the same visible text with a
                // different sequence of code points differs from the candidate al.bmp(1753048655)
                // and is rejected here.
                case 1989733269:
                    if (name == al.bmp(1753048655))
                    {
                        return true;
                    }
                    break;
                case 145598445:
                    if (name == al.bmp(1753048339))
                    {
                        return true;
                    }
                    break;
                case 897475096:
                    if (name == al.bmp(1753048352))
                    {
                        return true;
                    }
                    break;
                case 891186786:
                    if (name == al.bmp(1753048373))
                    {
                        return true;
                    }
                    break;
                // 2653089290u selects al.bmp(1753048424). Each section is self-contained, so
                // anyone editing it has to keep only two things consistent: the label with the
                // candidate's hash, and the break that closes the section.
                case 2653089290u:
                    if (name == al.bmp(1753048424))
                    {
                        return true;
                    }
                    break;
                case 504376492:
                    if (name == al.bmp(1753048323))
                    {
                        return true;
                    }
                    break;
                case 2940836326u:
                    if (name == al.bmp(1753048420))
                    {
                        return true;
                    }
                    break;
                case 668277163:
                    if (name == al.bmp(1753048861))
                    {
                        return true;
                    }
                    break;
                case 1918284368:
                    if (name == al.bmp(1753048445))
                    {
                        return true;
                    }
                    break;
                case 3971587521u:
                    if (name == al.bmp(1753048511))
                    {
                        return true;
                    }
                    break;
                case 1992519868:
                    if (name == al.bmp(1753048396))
                    {
                        return true;
                    }
                    break;
                // Neither the hash nor the comparison trims or otherwise cleans name first. An
                // input with surrounding white space hashes as it stands, and for 359542462, as
                // for every label, it matches only an identical candidate.
                case 359542462:
                    if (name == al.bmp(1753048401))
                    {
                        return true;
                    }
                    break;
                case 1133652888:
                    if (name == al.bmp(1753048495))
                    {
                        return true;
                    }
                    break;
                case 776067221:
                    if (name == al.bmp(1753048563))
                    {
                        return true;
                    }
                    break;
                case 1952504512:
                    if (name == al.bmp(1753048448))
                    {
                        return true;
                    }
                    break;
                case 1643411194:
                    if (name == al.bmp(1753048469))
                    {
                        return true;
                    }
                    break;
                case 737706244:
                    if (name == al.bmp(1753048547))
                    {
                        return true;
                    }
                    break;
                case 3886196380u:
                    if (name == al.bmp(1753048109))
                    {
                        return true;
                    }
                    break;
                case 3179013341u:
                    if (name == al.bmp(1753048516))
                    {
                        return true;
                    }
                    break;
                case 1052879335:
                    if (name == al.bmp(1753047608))
                    {
                        return true;
                    }
                    break;
                case 2244589370u:
                    if (name == al.bmp(1753048521))
                    {
                        return true;
                    }
                    break;
                case 1219821124:
                    if (name == al.bmp(1753048538))
                    {
                        return true;
                    }
                    break;
                // If a new name also produced hash 2988033816, its test would have to join the
                // comparison with al.bmp(1753047565) inside this section, since 2988033816u may
                // label only one section.
                case 2988033816u:
                    if (name == al.bmp(1753047565))
                    {
                        return true;
                    }
                    break;
                case 2982579874u:
                    if (name == al.bmp(1753047592))
                    {
                        return true;
                    }
                    break;
                case 4287898693u:
                    if (name == al.bmp(1753048309))
                    {
                        return true;
                    }
                    break;
                case 3476087315u:
                    if (name == al.bmp(1753048901))
                    {
                        return true;
                    }
                    break;
                case 1509211601:
                    if (name == al.bmp(1753047634))
                    {
                        return true;
                    }
                    break;
                case 769611340:
                    if (name == al.bmp(1753047651))
                    {
                        return true;
                    }
                    break;
                case 3064570446u:
                    if (name == al.bmp(1753047668))
                    {
                        return true;
                    }
                    break;
                case 2247736168u:
                    if (name == al.bmp(1753047618))
                    {
                        return true;
                    }
                    break;
                case 314894352:
                    if (name == al.bmp(1753047719))
                    {
                        return true;
                    }
                    break;
                case 3009669186u:
                    if (name == al.bmp(1753048085))
                    {
                        return true;
                    }
                    break;
                case 2918126872u:
                    if (name == al.bmp(1753048984))
                    {
                        return true;
                    }
                    break;
                // A name reaching this section already has its hash, and no second hash is taken.
                // Only the string equality with al.bmp(1753047804) remains to decide the result
                // for hash 3264781005.
                case 3264781005u:
                    if (name == al.bmp(1753047804))
                    {
                        return true;
                    }
                    break;
                case 3975184120u:
                    if (name == al.bmp(1753047693))
                    {
                        return true;
                    }
                    break;
                case 890392770:
                    if (name == al.bmp(1753047710))
                    {
                        return true;
                    }
                    break;
                case 1477407722:
                    if (name == al.bmp(1753047765))
                    {
                        return true;
                    }
                    break;
                case 4186101516u:
                    if (name == al.bmp(1753047788))
                    {
                        return true;
                    }
                    break;
                case 543192134:
                    if (name == al.bmp(1753047745))
                    {
                        return true;
                    }
                    break;
                case 1210383851:
                    if (name == al.bmp(1753048997))
                    {
                        return true;
                    }
                    break;
                case 1279571504:
                    if (name == al.bmp(1753047846))
                    {
                        return true;
                    }
                    break;
                case 4284375201u:
                    if (name == al.bmp(1753047832))
                    {
                        return true;
                    }
                    break;
                case 2305307548u:
                    if (name == al.bmp(1753047849))
                    {
                        return true;
                    }
                    break;
                case 1110825502:
                    if (name == al.bmp(1753047866))
                    {
                        return true;
                    }
                    break;
                case 3140176888u:
                    if (name == al.bmp(1753047816))
                    {
                        return true;
                    }
                    break;
                // 24843125 is small, but like every label it must equal the full hash value
                // exactly; a partial or truncated hash would not find it. An input with this hash
                // is accepted only if it equals al.bmp(1753047900).
                case 24843125:
                    if (name == al.bmp(1753047900))
                    {
                        return true;
                    }
                    break;
                case 735246240:
                    if (name == al.bmp(1753047917))
                    {
                        return true;
                    }
                    break;
                case 3027043162u:
                    if (name == al.bmp(1753047934))
                    {
                        return true;
                    }
                    break;
                case 2987171172u:
                    if (name == al.bmp(1753047884))
                    {
                        return true;
                    }
                    break;
                case 2191266556u:
                    if (name == al.bmp(1753048303))
                    {
                        return true;
                    }
                    break;
                case 1961755069:
                    if (name == al.bmp(1753047969))
                    {
                        return true;
                    }
                    break;
                case 3388257735u:
                    if (name == al.bmp(1753048037))
                    {
                        return true;
                    }
                    break;
                case 285000474:
                    if (name == al.bmp(1753047986))
                    {
                        return true;
                    }
                    break;
                case 3824057764u:
                    if (name == al.bmp(1753047943))
                    {
                        return true;
                    }
                    break;
                case 1770775544:
                    if (name == al.bmp(1753048054))
                    {
                        return true;
                    }
                    break;
                case 2369337602u:
                    if (name == al.bmp(1753047957))
                    {
                        return true;
                    }
                    break;
                // For hash 1632789104 the candidate is al.bmp(1753048182). The call to al.bmp
                // happens only after the label matches, so inputs with other hashes never trigger
                // it. Across the whole switch, at most one al.bmp call is made per call of
                // IsKnownName.
                case 1632789104:
                    if (name == al.bmp(1753048182))
                    {
                        return true;
                    }
                    break;
                case 2300405747u:
                    if (name == al.bmp(1753048974))
                    {
                        return true;
                    }
                    break;
                case 757987505:
                    if (name == al.bmp(1753047103))
                    {
                        return true;
                    }
                    break;
                case 3146566444u:
                    if (name == al.bmp(1753048012))
                    {
                        return true;
                    }
                    break;
                case 2223556782u:
                    if (name == al.bmp(1753048017))
                    {
                        return true;
                    }
                    break;
                case 2380529352u:
                    if (name == al.bmp(1753047087))
                    {
                        return true;
                    }
                    break;
                case 586105328:
                    if (name == al.bmp(1753047040))
                    {
                        return true;
                    }
                    break;
                case 229041058:
                    if (name == al.bmp(1753048156))
                    {
                        return true;
                    }
                    break;
                case 2141013364:
                    if (name == al.bmp(1753047061))
                    {
                        return true;
                    }
                    break;
                // Nothing in this method relies on the al.bmp arguments being sorted or grouped.
                // 1753119893 here is larger than the arguments in the neighboring sections, and
                // that has no effect on which inputs are accepted.
                case 3577057898u:
                    if (name == al.bmp(1753119893))
                    {
                        return true;
                    }
                    break;
                case 2252740341u:
                    if (name == al.bmp(1753081696))
                    {
                        return true;
                    }
                    break;
                case 1136722199:
                    if (name == al.bmp(1753113987))
                    {
                        return true;
                    }
                    break;
                case 3806647739u:
                    if (name == al.bmp(1753035727))
                    {
                        return true;
                    }
                    break;
                case 1797863402:
                    if (name == al.bmp(1753075262))
                    {
                        return true;
                    }
                    break;
                case 55079499:
                    if (name == al.bmp(1752993777))
                    {
                        return true;
                    }
                    break;
                case 375487463:
                    if (name == al.bmp(1753052669))
                    {
                        return true;
                    }
                    break;
                case 1477452293:
                    if (name == al.bmp(1753052086))
                    {
                        return true;
                    }
                    break;
                case 1023147713:
                    if (name == al.bmp(1753051305))
                    {
                        return true;
                    }
                    break;
                // The switch has no default section. An input hashing to 2978273213 that fails the
                // comparison with al.bmp(1753054227), and an input matching no label at all, both
                // end at the same return false.
                case 2978273213u:
                    if (name == al.bmp(1753054227))
                    {
                        return true;
                    }
                    break;
                case 3075058468u:
                    if (name == al.bmp(1753026502))
                    {
                        return true;
                    }
                    break;
                case 1978013866:
                    if (name == al.bmp(1752980326))
                    {
                        return true;
                    }
                    break;
                case 4037194951u:
                    if (name == al.bmp(1753054434))
                    {
                        return true;
                    }
                    break;
                case 706395130:
                    if (name == al.bmp(1753024171))
                    {
                        return true;
                    }
                    break;
                case 1976490910:
                    if (name == al.bmp(1753116008))
                    {
                        return true;
                    }
                    break;
                case 2143020712:
                    if (name == al.bmp(1753023537))
                    {
                        return true;
                    }
                    break;
                case 3306744842u:
                    if (name == al.bmp(1753023831))
                    {
                        return true;
                    }
                    break;
                case 1474294423:
                    if (name == al.bmp(1753023179))
                    {
                        return true;
                    }
                    break;
                case 1206293804:
                    if (name == al.bmp(1753023446))
                    {
                        return true;
                    }
                    break;
                case 447191612:
                    if (name == al.bmp(1753026188))
                    {
                        return true;
                    }
                    break;
                // No exception handling surrounds the calls to al.bmp or az.ComputeStringHash.
                // Anything they throw, for this section's argument 1753026512 or any other, passes
                // to the caller of IsKnownName instead of producing false.
                case 1207971090:
                    if (name == al.bmp(1753026512))
                    {
                        return true;
                    }
                    break;
                case 1989698107:
                    if (name == al.bmp(1753028234))
                    {
                        return true;
                    }
                    break;
                case 2392804120u:
                    if (name == al.bmp(1753025799))
                    {
                        return true;
                    }
                    break;
                case 2386938644u:
                    if (name == al.bmp(1753024857))
                    {
                        return true;
                    }
                    break;
                case 176386185:
                    if (name == al.bmp(1753025010))
                    {
                        return true;
                    }
                    break;
                case 3686366637u:
                    if (name == al.bmp(1753028076))
                    {
                        return true;
                    }
                    break;
                case 713782943:
                    if (name == al.bmp(1753111943))
                    {
                        return true;
                    }
                    break;
                case 804990920:
                    if (name == al.bmp(1753026064))
                    {
                        return true;
                    }
                    break;
                case 1209251018:
                    if (name == al.bmp(1753026659))
                    {
                        return true;
                    }
                    break;
                case 3615340775u:
                    if (name == al.bmp(1753025541))
                    {
                        return true;
                    }
                    break;
                case 3852498143u:
                    if (name == al.bmp(1753030227))
                    {
                        return true;
                    }
                    break;
                // 4236940919u differs from every other label in the switch, as C# requires. When a
                // section is added, compiling the file shows whether its label is already taken,
                // since a duplicate is reported as an error.
                case 4236940919u:
                    if (name == al.bmp(1753115924))
                    {
                        return true;
                    }
                    break;
                case 504418323:
                    if (name == al.bmp(1753071441))
                    {
                        return true;
                    }
                    break;
                case 1423488112:
                    if (name == al.bmp(1753105089))
                    {
                        return true;
                    }
                    break;
                case 1569418667:
                    if (name == al.bmp(1753032990))
                    {
                        return true;
                    }
                    break;
                case 2944525511u:
                    if (name == al.bmp(1753038771))
                    {
                        return true;
                    }
                    break;
                case 4119169637u:
                    if (name == al.bmp(1753073033))
                    {
                        return true;
                    }
                    break;
                case 1795259425:
                    if (name == al.bmp(1753077001))
                    {
                        return true;
                    }
                    break;
                case 4272119581u:
                    if (name == al.bmp(1753077870))
                    {
                        return true;
                    }
                    break;
                case 1380231812:
                    if (name == al.bmp(1753071564))
                    {
                        return true;
                    }
                    break;
                case 3492353034u:
                    if (name == al.bmp(1753083526))
                    {
                        return true;
                    }
                    break;
                case 2342265127u:
                    if (name == al.bmp(1753078228))
                    {
                        return true;
                    }
                    break;
                // Sections are independent. Changing the candidate tested for hash 2850975706
                // affects only inputs with that hash; inputs handled by neighboring sections, such
                // as the one for 924367599, keep their results.
                case 2850975706u:
                    if (name == al.bmp(1753055869))
                    {
                        return true;
                    }
                    break;
                case 924367599:
                    if (name == al.bmp(1753071570))
                    {
                        return true;
                    }
                    break;
                case 2873555720u:
                    if (name == al.bmp(1753059164))
                    {
                        return true;
                    }
                    break;
                case 2131063274:
                    if (name == al.bmp(1753060363))
                    {
                        return true;
                    }
                    break;
                case 1211516684:
                    if (name == al.bmp(1753066697))
                    {
                        return true;
                    }
                    break;
                case 55276444:
                    if (name == al.bmp(1753069221))
                    {
                        return true;
                    }
                    break;
                case 1213090802:
                    if (name == al.bmp(1753070801))
                    {
                        return true;
                    }
                    break;
                case 3504140443u:
                    if (name == al.bmp(1753116004))
                    {
                        return true;
                    }
                    break;
                case 739554168:
                    if (name == al.bmp(1753108427))
                    {
                        return true;
                    }
                    break;
                case 30871156:
                    if (name == al.bmp(1753111987))
                    {
                        return true;
                    }
                    break;
                case 2818000361u:
                    if (name == al.bmp(1753113525))
                    {
                        return true;
                    }
                    break;
                // An input reaches this section only through hash 2869993997, and whether it is
                // accepted depends on al.bmp(1753120039) alone. The answer for that input stays
                // the same on every call as long as az and al keep giving the same values.
                case 2869993997u:
                    if (name == al.bmp(1753120039))
                    {
                        return true;
                    }
                    break;
                case 3143123291u:
                    if (name == al.bmp(1753065937))
                    {
                        return true;
                    }
                    break;
                case 2319433256u:
                    if (name == al.bmp(1753065933))
                    {
                        return true;
                    }
                    break;
                case 1214473898:
                    if (name == al.bmp(1753088316))
                    {
                        return true;
                    }
                    break;
                case 1920514119:
                    if (name == al.bmp(1753069752))
                    {
                        return true;
                    }
                    break;
                case 1702111423:
                    if (name == al.bmp(1753094096))
                    {
                        return true;
                    }
                    break;
                case 1813533222:
                    if (name == al.bmp(1753111142))
                    {
                        return true;
                    }
                    break;
                case 2164309140u:
                    if (name == al.bmp(1753028094))
                    {
                        return true;
                    }
                    break;
                case 954666857:
                    if (name == al.bmp(1753061647))
                    {
                        return true;
                    }
                    break;
                case 3458160304u:
                    if (name == al.bmp(1753060144))
                    {
                        return true;
                    }
                    break;
                case 1135433081:
                    if (name == al.bmp(1753056637))
                    {
                        return true;
                    }
                    break;
                // The method checks membership only, so adding or removing a name changes the
                // answer for every call of IsKnownName at once. For hash 1829186189 the accepted
                // string is whatever al.bmp(1753071636) returns.
                case 1829186189:
                    if (name == al.bmp(1753071636))
                    {
                        return true;
                    }
                    break;
                case 2976845991u:
                    if (name == al.bmp(1753077208))
                    {
                        return true;
                    }
                    break;
                case 246031843:
                    if (name == al.bmp(1753084473))
                    {
                        return true;
                    }
                    break;
                case 893954450:
                    if (name == al.bmp(1753114114))
                    {
                        return true;
                    }
                    break;
                case 3253401229u:
                    if (name == al.bmp(1753036753))
                    {
                        return true;
                    }
                    break;
                case 3304671587u:
                    if (name == al.bmp(1753036118))
                    {
                        return true;
                    }
                    break;
                case 821721083:
                    if (name == al.bmp(1753035351))
                    {
                        return true;
                    }
                    break;
                case 2879007468u:
                    if (name == al.bmp(1753036284))
                    {
                        return true;
                    }
                    break;
                case 2599823278u:
                    if (name == al.bmp(1753035922))
                    {
                        return true;
                    }
                    break;
                case 2885211357u:
                    if (name == al.bmp(1753109968))
                    {
                        return true;
                    }
                    break;
                case 4149348563u:
                    if (name == al.bmp(1753082821))
                    {
                        return true;
                    }
                    break;
                // 1149765162 and the earlier label 1149122518 differ by only 642644, but the
                // switch treats them as unrelated. Closeness of two hash values says nothing about
                // how alike the names behind them are.
                case 1149765162:
                    if (name == al.bmp(1753069741))
                    {
                        return true;
                    }
                    break;
                case 716115841:
                    if (name == al.bmp(1753067695))
                    {
                        return true;
                    }
                    break;
                case 2127186462:
                    if (name == al.bmp(1753067463))
                    {
                        return true;
                    }
                    break;
                case 3453231327u:
                    if (name == al.bmp(1753077893))
                    {
                        return true;
                    }
                    break;
                case 849065631:
                    if (name == al.bmp(1753036651))
                    {
                        return true;
                    }
                    break;
                case 759730132:
                    if (name == al.bmp(1753035566))
                    {
                        return true;
                    }
                    break;
                case 2889194853u:
                    if (name == al.bmp(1753036155))
                    {
                        return true;
                    }
                    break;
                case 3134984681u:
                    if (name == al.bmp(1753073591))
                    {
                        return true;
                    }
                    break;
                case 3485989871u:
                    if (name == al.bmp(1753033019))
                    {
                        return true;
                    }
                    break;
                case 2219818903u:
                    if (name == al.bmp(1753053677))
                    {
                        return true;
                    }
                    break;
                case 3848288996u:
                    if (name == al.bmp(1753025844))
                    {
                        return true;
                    }
                    break;
                // Hash 2632123291 selects al.bmp(1753089107). A match here and a match in any
                // other section produce the same true, so adding sections widens the set of
                // accepted names without changing what true means.
                case 2632123291u:
                    if (name == al.bmp(1753089107))
                    {
                        return true;
                    }
                    break;
                case 394605889:
                    if (name == al.bmp(1753072388))
                    {
                        return true;
                    }
                    break;
                case 583986249:
                    if (name == al.bmp(1753072480))
                    {
                        return true;
                    }
                    break;
                case 2025653206:
                    if (name == al.bmp(1753078561))
                    {
                        return true;
                    }
                    break;
                case 1809966536:
                    if (name == al.bmp(1753056707))
                    {
                        return true;
                    }
                    break;
                case 3688814324u:
                    if (name == al.bmp(1753119873))
                    {
                        return true;
                    }
                    break;
                case 1771842946:
                    if (name == al.bmp(1753069635))
                    {
                        return true;
                    }
                    break;
                case 3276655538u:
                    if (name == al.bmp(1753104613))
                    {
                        return true;
                    }
                    break;
                case 738042936:
                    if (name == al.bmp(1753066667))
                    {
                        return true;
                    }
                    break;
                case 614805985:
                    if (name == al.bmp(1753069684))
                    {
                        return true;
                    }
                    break;
                case 1379614481:
                    if (name == al.bmp(1753104534))
                    {
                        return true;
                    }
                    break;
                // Hash 1330461687 routes here. The method has one exit for false and one return
                // true per section, so every true result traces back to exactly one comparison,
                // for this hash the one against al.bmp(1753078324).
                case 1330461687:
                    if (name == al.bmp(1753078324))
                    {
                        return true;
                    }
                    break;
                case 2701713282u:
                    if (name == al.bmp(1753067419))
                    {
                        return true;
                    }
                    break;
                case 2907980824u:
                    if (name == al.bmp(1752992585))
                    {
                        return true;
                    }
                    break;
                case 2633020069u:
                    if (name == al.bmp(1753082737))
                    {
                        return true;
                    }
                    break;
                case 1665070261:
                    if (name == al.bmp(1753104589))
                    {
                        return true;
                    }
                    break;
                case 3684493371u:
                    if (name == al.bmp(1753074773))
                    {
                        return true;
                    }
                    break;
                case 1377310857:
                    if (name == al.bmp(1753117785))
                    {
                        return true;
                    }
                    break;
                case 3846717740u:
                    if (name == al.bmp(1753069609))
                    {
                        return true;
                    }
                    break;
                case 2604231389u:
                    if (name == al.bmp(1753105151))
                    {
                        return true;
                    }
                    break;
                case 3080070398u:
                    if (name == al.bmp(1753075813))
                    {
                        return true;
                    }
                    break;
                case 319898229:
                    if (name == al.bmp(1753059545))
                    {
                        return true;
                    }
                    break;
                // 3715457417u and the label 319898229 in the section above are unrelated values,
                // each with its own al.bmp argument, 1753059599 here. Swapping the two sections
                // would change nothing, since a section is selected by value and not by position.
                case 3715457417u:
                    if (name == al.bmp(1753059599))
                    {
                        return true;
                    }
                    break;
                case 219569823:
                    if (name == al.bmp(1753035888))
                    {
                        return true;
                    }
                    break;
                case 1766083233:
                    if (name == al.bmp(1753035866))
                    {
                        return true;
                    }
                    break;
                case 2656709965u:
                    if (name == al.bmp(1753035909))
                    {
                        return true;
                    }
                    break;
                case 967232706:
                    if (name == al.bmp(1753035945))
                    {
                        return true;
                    }
                    break;
                case 671522156:
                    if (name == al.bmp(1753035855))
                    {
                        return true;
                    }
                    break;
                case 3772216453u:
                    if (name == al.bmp(1753059765))
                    {
                        return true;
                    }
                    break;
                case 1413975209:
                    if (name == al.bmp(1753036388))
                    {
                        return true;
                    }
                    break;
                case 3103714051u:
                    if (name == al.bmp(1753104638))
                    {
                        return true;
                    }
                    break;
                case 480826037:
                    if (name == al.bmp(1753074809))
                    {
                        return true;
                    }
                    break;
                case 327688759:
                    if (name == al.bmp(1753117773))
                    {
                        return true;
                    }
                    break;
                // An input whose hash is 1159871076 is compared with al.bmp(1753113124). That call
                // and the hash call are the only work done for such an input; no loop or further
                // lookup follows in the method.
                case 1159871076:
                    if (name == al.bmp(1753113124))
                    {
                        return true;
                    }
                    break;
                case 925952886:
                    if (name == al.bmp(1753068518))
                    {
                        return true;
                    }
                    break;
                case 1158323623:
                    if (name == al.bmp(1753068454))
                    {
                        return true;
                    }
                    break;
                case 922304124:
                    if (name == al.bmp(1753068360))
                    {
                        return true;
                    }
                    break;
                case 53325278:
                    if (name == al.bmp(1753037019))
                    {
                        return true;
                    }
                    break;
                case 17254111:
                    if (name == al.bmp(1753037032))
                    {
                        return true;
                    }
                    break;
                case 49676516:
                    if (name == al.bmp(1753036956))
                    {
                        return true;
                    }
                    break;
                case 295320149:
                    if (name == al.bmp(1753036843))
                    {
                        return true;
                    }
                    break;
                case 1466648737:
                    if (name == al.bmp(1753037802))
                    {
                        return true;
                    }
                    break;
                case 158141983:
                    if (name == al.bmp(1753037724))
                    {
                        return true;
                    }
                    break;
                case 1487098957:
                    if (name == al.bmp(1753037706))
                    {
                        return true;
                    }
                    break;
                // Inputs that reach this section with hash 2844202186 and fail the test against
                // al.bmp(1753036404) are treated the same as inputs that match no label. Both get
                // false, and the caller cannot tell the two cases apart.
                case 2844202186u:
                    if (name == al.bmp(1753036404))
                    {
                        return true;
                    }
                    break;
                case 2111105165:
                    if (name == al.bmp(1753056602))
                    {
                        return true;
                    }
                    break;
                case 1800112081:
                    if (name == al.bmp(1753056754))
                    {
                        return true;
                    }
                    break;
                case 1562518464:
                    if (name == al.bmp(1753056663))
                    {
                        return true;
                    }
                    break;
                case 1798537963:
                    if (name == al.bmp(1753056646))
                    {
                        return true;
                    }
                    break;
                case 3896403619u:
                    if (name == al.bmp(1753067643))
                    {
                        return true;
                    }
                    break;
                case 4195590642u:
                    if (name == al.bmp(1753067580))
                    {
                        return true;
                    }
                    break;
                case 4028358905u:
                    if (name == al.bmp(1753067553))
                    {
                        return true;
                    }
                    break;
                case 3024840459u:
                    if (name == al.bmp(1753037169))
                    {
                        return true;
                    }
                    break;
                case 3060808458u:
                    if (name == al.bmp(1753037056))
                    {
                        return true;
                    }
                    break;
                case 3162018625u:
                    if (name == al.bmp(1753037111))
                    {
                        return true;
                    }
                    break;
                // 4140848382u selects the candidate al.bmp(1753036968). A known name is accepted
                // wherever its section sits in the switch, including sections near the end such as
                // this one.
                case 4140848382u:
                    if (name == al.bmp(1753036968))
                    {
                        return true;
                    }
                    break;
                case 672389792:
                    if (name == al.bmp(1753036908))
                    {
                        return true;
                    }
                    break;
                // Hash 4137302788 selects the last section, which tests al.bmp(1753036817). Being
                // last gives it no special role: a new section may be added after it or anywhere
                // else.
                case 4137302788u:
                    if (name == al.bmp(1753036817))
                    {
                        // As in every section, the if above handles only the equal case, so this
                        // break is what ends the unequal case; leaving the switch here lands on
                        // return false.
                        return true;
                    }
                    break;
            }
            // This is the only false result of the method. It is reached when no label equals
            // hash, or when the selected section's string comparison fails. Both causes mean that
            // name is not in the set, and the method does not report which one applied.
            return false;
        }
    }
}
