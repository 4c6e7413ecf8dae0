/*
 * Field-for-field shape of a transcription-job JSON result, filled by Newtonsoft.Json through
 * public fields matched to the JSON property names. Times and confidences are kept as strings in
 * most classes and parsed by the code that reads them, while ResultEntities declares them as
 * doubles. ProcessTranscription walks results.items in order and, when speaker_labels is present,
 * reads its segments to find who is speaking.
 */
using System.Collections.Generic;

namespace Trace.Common.Transactions.Transcriptions.Models
{
    public class AmazonTranscription
    {
        public string jobName;
        public string accountId;
        public Result results;
        public string status;
    }

    public class Result
    {
        public List<ResultTranscript> transcripts;
        public List<ResultItem> items;
        public List<ResultEntities> entities;
        public List<ResultSegment> segments;
        /// <summary>
        /// Left null when the JSON has no speaker_labels object; readers treat null as a
        /// single-speaker job.
        /// </summary>
        public ResultSpeakerLabel speaker_labels;
    }

    public class ResultEntities
    {
        public double start_time;
        public double end_time;
        public double confidence;
        public string category;
        public string content;
    }

    public class ResultItem
    {
        /// <summary>
        /// Empty or missing for punctuation items, which is why readers look ahead to later items
        /// for a time.
        /// </summary>
        public string start_time;
        public string end_time;
        /// <summary>
        /// Readers use only the first alternative, so each item is expected to have at least one.
        /// </summary>
        public List<ResultItemAlternative> alternatives;
        /// <summary>
        /// Expected to be "pronunciation" for words and "punctuation" for marks; the two are styled
        /// and spaced differently.
        /// </summary>
        public string type;
    }

    public class ResultItemAlternative
    {
        public string confidence;
        public string content;
    }

    public class ResultTranscript
    {
        public string transcript;
    }

    public class ResultSegment
    {
        public string start_time;
        public string end_time;
        public List<SegmentAlternative> alternatives;
    }

    public class SegmentAlternative
    {
        public string transcript;
        public List<SegmentAlternativeItem> items;
    }

    public class SegmentAlternativeItem
    {
        public string start_time;
        public string end_time;
        public string type;
        public string confidence;
        public string content;
    }

    public class ResultSpeakerLabel
    {
        public int speakers;
        public List<SpeakerLabelSegments> segments;
    }

    public class SpeakerLabelSegments
    {
        public string start_time;
        public string speaker_label;
        public string end_time;
        public List<SpeakerLabelSegmentsitems> items;
    }

    public class SpeakerLabelSegmentsitems
    {
        public string start_time;
        public string speaker_label;
        public string end_time;
    }
}
