// Stand-in for the Microsoft.Speech library, which no package registry serves. It holds only the
// members that XSWebClass calls, and each hands on to System.Speech.Recognition, which does the
// same work with the speech engine installed on Windows.
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using Sys = System.Speech.Recognition;

namespace Microsoft.Speech.Recognition
{
    public enum AudioState { Stopped, Silence, Speech }

    public enum RecognizeMode { Single, Multiple }

    public class SpeechRecognitionEngine
    {
        private readonly Sys.SpeechRecognitionEngine engine;

        public SpeechRecognitionEngine(CultureInfo culture)
        {
            engine = new Sys.SpeechRecognitionEngine(culture);

            engine.AudioLevelUpdated += (s, e) => AudioLevelUpdated?.Invoke(this, new AudioLevelUpdatedEventArgs(e.AudioLevel));
            engine.AudioSignalProblemOccurred += (s, e) => AudioSignalProblemOccurred?.Invoke(this, new AudioSignalProblemOccurredEventArgs(e.AudioSignalProblem));
            engine.AudioStateChanged += (s, e) => AudioStateChanged?.Invoke(this, new AudioStateChangedEventArgs((AudioState)e.AudioState));
            // A new wrapper is made around the engine's grammar, so e.Grammar is not the same
            // instance that was passed to LoadGrammar, unlike Microsoft.Speech, which reports the
            // loaded object.
            engine.LoadGrammarCompleted += (s, e) => LoadGrammarCompleted?.Invoke(this, new LoadGrammarCompletedEventArgs(new Grammar(e.Grammar)));
            // The event arguments carry no Result here, unlike Microsoft.Speech, whose
            // EmulateRecognizeCompletedEventArgs exposes one.
            engine.EmulateRecognizeCompleted += (s, e) => EmulateRecognizeCompleted?.Invoke(this, new EmulateRecognizeCompletedEventArgs());
            engine.SpeechDetected += (s, e) => SpeechDetected?.Invoke(this, new SpeechDetectedEventArgs());
            engine.RecognizerUpdateReached += (s, e) => RecognizerUpdateReached?.Invoke(this, new RecognizerUpdateReachedEventArgs());
            engine.SpeechHypothesized += (s, e) => SpeechHypothesized?.Invoke(this, new SpeechHypothesizedEventArgs(e.Result));
            engine.SpeechRecognized += (s, e) => SpeechRecognized?.Invoke(this, new SpeechRecognizedEventArgs(e.Result));
            engine.SpeechRecognitionRejected += (s, e) => SpeechRecognitionRejected?.Invoke(this, new SpeechRecognitionRejectedEventArgs(e.Result));
            engine.RecognizeCompleted += (s, e) => RecognizeCompleted?.Invoke(this, new RecognizeCompletedEventArgs(e.Result));
        }

        public event EventHandler<AudioLevelUpdatedEventArgs> AudioLevelUpdated;
        public event EventHandler<AudioSignalProblemOccurredEventArgs> AudioSignalProblemOccurred;
        public event EventHandler<AudioStateChangedEventArgs> AudioStateChanged;
        public event EventHandler<LoadGrammarCompletedEventArgs> LoadGrammarCompleted;
        public event EventHandler<EmulateRecognizeCompletedEventArgs> EmulateRecognizeCompleted;
        public event EventHandler<SpeechDetectedEventArgs> SpeechDetected;
        public event EventHandler<RecognizerUpdateReachedEventArgs> RecognizerUpdateReached;
        public event EventHandler<SpeechHypothesizedEventArgs> SpeechHypothesized;
        public event EventHandler<SpeechRecognizedEventArgs> SpeechRecognized;
        public event EventHandler<SpeechRecognitionRejectedEventArgs> SpeechRecognitionRejected;
        public event EventHandler<RecognizeCompletedEventArgs> RecognizeCompleted;

        /// <summary>
        /// The setter is the only accessor here, unlike Microsoft.Speech, where MaxAlternates can
        /// also be read.
        /// </summary>
        public int MaxAlternates
        {
            set => engine.MaxAlternates = value;
        }

        /// <summary>
        /// Each read builds a new list of new wrappers, so the items are never the same objects
        /// that were loaded, unlike Microsoft.Speech.
        /// </summary>
        public ReadOnlyCollection<Grammar> Grammars => engine.Grammars.Select(g => new Grammar(g)).ToList().AsReadOnly();

        public void UpdateRecognizerSetting(string settingName, int updatedValue) => engine.UpdateRecognizerSetting(settingName, updatedValue);

        public void UpdateRecognizerSetting(string settingName, string updatedValue) => engine.UpdateRecognizerSetting(settingName, updatedValue);

        public void SetInputToDefaultAudioDevice() => engine.SetInputToDefaultAudioDevice();

        public void UnloadAllGrammars() => engine.UnloadAllGrammars();

        public void LoadGrammar(Grammar grammar) => engine.LoadGrammar(grammar.grammar);

        public void RecognizeAsync(RecognizeMode mode) => engine.RecognizeAsync((Sys.RecognizeMode)mode);

        public void RecognizeAsyncStop() => engine.RecognizeAsyncStop();
    }

    public class GrammarBuilder
    {
        internal readonly Sys.GrammarBuilder builder = new Sys.GrammarBuilder();

        public CultureInfo Culture
        {
            set => builder.Culture = value;
        }

        public void Append(string phrase) => builder.Append(phrase);
    }

    public class Grammar
    {
        internal readonly Sys.Grammar grammar;

        internal Grammar(Sys.Grammar grammar)
        {
            this.grammar = grammar;
        }

        public Grammar(GrammarBuilder builder) : this(new Sys.Grammar(builder.builder))
        {
        }

        /// <summary>
        /// Name can only be read here, unlike Microsoft.Speech, where Grammar.Name can also be set.
        /// </summary>
        public string Name => grammar.Name;
    }

    public class RecognitionResult
    {
        private readonly Sys.RecognitionResult result;

        internal RecognitionResult(Sys.RecognitionResult result)
        {
            this.result = result;
        }

        public string Text => result.Text;

        public float Confidence => result.Confidence;

        /// <summary>
        /// This returns the System.Speech SemanticValue type, not the Microsoft.Speech one.
        /// </summary>
        public Sys.SemanticValue Semantics => result.Semantics;
    }

    /// <summary>
    /// Base of the events that carry a result; the result is null where the engine gave none.
    /// </summary>
    public class RecognitionEventArgs : EventArgs
    {
        internal RecognitionEventArgs(Sys.RecognitionResult result)
        {
            Result = result == null ? null : new RecognitionResult(result);
        }

        public RecognitionResult Result { get; }
    }

    public class SpeechHypothesizedEventArgs : RecognitionEventArgs
    {
        internal SpeechHypothesizedEventArgs(Sys.RecognitionResult result) : base(result) { }
    }

    public class SpeechRecognizedEventArgs : RecognitionEventArgs
    {
        internal SpeechRecognizedEventArgs(Sys.RecognitionResult result) : base(result) { }
    }

    public class SpeechRecognitionRejectedEventArgs : RecognitionEventArgs
    {
        internal SpeechRecognitionRejectedEventArgs(Sys.RecognitionResult result) : base(result) { }
    }

    public class RecognizeCompletedEventArgs : RecognitionEventArgs
    {
        internal RecognizeCompletedEventArgs(Sys.RecognitionResult result) : base(result) { }
    }

    public class AudioLevelUpdatedEventArgs : EventArgs
    {
        internal AudioLevelUpdatedEventArgs(int audioLevel)
        {
            AudioLevel = audioLevel;
        }

        public int AudioLevel { get; }
    }

    public class AudioSignalProblemOccurredEventArgs : EventArgs
    {
        internal AudioSignalProblemOccurredEventArgs(Sys.AudioSignalProblem audioSignalProblem)
        {
            AudioSignalProblem = audioSignalProblem;
        }

        public Sys.AudioSignalProblem AudioSignalProblem { get; }
    }

    public class AudioStateChangedEventArgs : EventArgs
    {
        internal AudioStateChangedEventArgs(AudioState audioState)
        {
            AudioState = audioState;
        }

        public AudioState AudioState { get; }
    }

    public class LoadGrammarCompletedEventArgs : EventArgs
    {
        internal LoadGrammarCompletedEventArgs(Grammar grammar)
        {
            Grammar = grammar;
        }

        public Grammar Grammar { get; }
    }

    public class EmulateRecognizeCompletedEventArgs : EventArgs { }

    public class SpeechDetectedEventArgs : EventArgs { }

    public class RecognizerUpdateReachedEventArgs : EventArgs { }
}
