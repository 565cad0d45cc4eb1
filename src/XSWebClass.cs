/*
 * Bridges a Microsoft.Speech recognition engine to a page shown in a WebView2 control and to the
 * main window. SrInit creates an en-us engine, applies the stored rejection threshold, selects the
 * default microphone and subscribes the engine's event handlers. SrStart loads a grammar built
 * from one sentence and starts continuous recognition; SrStop unloads grammars and stops, and
 * SrResume restarts on whatever grammar is loaded. Every engine event is passed to the page as a
 * script call of xs_event, and handlers also update the window's status text, icon and audio level
 * bar. iwebView and mw must be set before SrInit, and SrInit must succeed before SrStart does any
 * work.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Windows;

using HANDLE = System.IntPtr;
using Microsoft.Web.WebView2.Wpf;
using Microsoft.Speech.Recognition;
using Microsoft.Web.WebView2.Core;

namespace XSapp_WPF
{
    /// <summary>
    /// AutoDual plus ComVisible exposes the public methods and fields through a COM dual interface,
    /// so a COM client can call them by name.
    /// </summary>
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [ComVisible(true)]
    public class XSWebClass
    {
        /// <summary>
        /// Null until SrInit creates it; only SrStop and SrSetThreshord check for null before use.
        /// </summary>
        public SpeechRecognitionEngine sre;
        /// <summary>
        /// Every message to the page goes through this control in JsFunction, so its CoreWebView2
        /// must be initialized before any call.
        /// </summary>
        public WebView2 iwebView;

        /// <summary>
        /// Used by nearly every handler and by SrInit's failure paths, so it must be assigned
        /// before SrInit.
        /// </summary>
        public MainWindow mw;   //메인 창

        /// <summary>
        /// Holds the sentence of the last SrStart whose recognition started, with apostrophes
        /// already stripped.
        /// </summary>
        public string grammar_sentenceSR
        {
            get
            {
                return this.sr_grammar_sentence;
            }
        }

        
        /// <summary>
        /// Set true at the start of SrInit and cleared by either failing step; SrStart does nothing
        /// but log while it is false.
        /// </summary>
        public bool initedSR = false;   // 초기화 완료

        /// <summary>
        /// Decides whether SrInit subscribes handlers; a failed start in SrStart or SrResume also
        /// clears it.
        /// </summary>
        public bool enableSR = false;   // 음성인식 사용가능

        public XSWebClass()
        {
        }

        ~XSWebClass()
        {
        }

        /*
         * 초기화 및 나가기 함수
         */
        public string XsInit()
        {            
            // Returns the string "true" on every call and changes no state.
            return "true";
        }

        // SpeechRecognizer //

        private string sr_grammar_sentence = "";    //음성인식 출력용 문장

        // 스크립트 문자열 리터럴에 넣을 값 이스케이프
        private static string JsText(string p_text)
        {
            // Null becomes empty so callers can pass optional text such as Semantics?.ToString()
            // directly.
            if (p_text == null)
            {
                return "";
            }

            // Backslashes are doubled first so the backslashes added by the later replacements are
            // not doubled again; for example it's becomes it\'s. Only single quotes are escaped
            // because every caller places the text inside single-quoted script literals.
            return p_text.Replace("\\", "\\\\").Replace("'", "\\'").Replace("\r", "\\r").Replace("\n", "\\n");
        }


        private void SRE_AudioStateChanged(object sender, AudioStateChangedEventArgs e)
        {
            this.JsFunction("xs_event('log', 'AudioStateChanged : " + e.AudioState.ToString() + "')");

            // Stopped is reported to the page; Silence greys the icon, which SRE_SpeechDetected
            // turns black when speech starts.
            if (e.AudioState == AudioState.Stopped)
            {
                this.JsFunction("xs_event('audiostate', 'audiostopped')");
            }

            if (e.AudioState == AudioState.Silence)
            {
                mw.SetStatusIcon("Microphone", "#aaa");
            }
        }

        private void SRE_EmulateRecognizeCompleted(object sender, EmulateRecognizeCompletedEventArgs e)
        {
            this.JsFunction("xs_event('log', 'EmulateRecognizeCompleted')");
        }

        private void SRE_SpeechDetected(object sender, SpeechDetectedEventArgs e)
        {
            mw.SetStatusIcon("Microphone", "#000");
            this.JsFunction("xs_event('log', 'SpeechDetected')");
        }

        private void SRE_LoadGrammarCompleted(object sender, LoadGrammarCompletedEventArgs e)
        {
            this.JsFunction("xs_event('log', 'LoadGrammarCompleted : " + JsText(e.Grammar.Name) + "')");
        }

        private void SRE_RecognizerUpdateReached(object sender, RecognizerUpdateReachedEventArgs e)
        {
            this.JsFunction("xs_event('log', 'RecognizerUpdateReached')");
        }

        private void SRE_SpeechHypothesized(object sender, SpeechHypothesizedEventArgs e)
        {
            if (e.Result != null)
            {
                // Hypotheses arrive repeatedly while a phrase is spoken, so each partial text
                // replaces the status text; an empty result shows the placeholder instead.
                this.JsFunction("xs_event('speech_hypothesized', '" + JsText(e.Result.Text) + "')");

                if (e.Result.Text == "")
                {
                    mw.statusText.Text = "인식중";
                }
                else
                {
                    mw.statusText.Text = e.Result.Text;
                }
            }
            else
            {
                mw.statusText.Text = "인식중";
            }
        }

        private void SRE_SpeechRecognitionRejected(object sender, SpeechRecognitionRejectedEventArgs e)
        {
            // Rejected input clears the level bar and status text, as a recognized phrase does.
            mw.audioLevel.Value = 0;
            mw.statusText.Text = "";

            // Semantics may be null; with ?. and JsText this logs an empty string.
            this.JsFunction("xs_event('log', 'SpeechRecognitionRejected: " + JsText(e.Result.Semantics?.ToString()) + "')");
        }

        private void SRE_RecognizeCompleted(object sender, RecognizeCompletedEventArgs e)
        {
            // Resets icon, status and level; if the completed operation carries a result, its text
            // is logged and left in the status text.
            mw.SetStatusIcon("CircleSmall", "#000");
            mw.statusText.Text = "";
            mw.audioLevel.Value = 0;

            if(e.Result != null)
            {
                this.JsFunction("xs_event('log', '인식완료 : " + JsText(e.Result.Text) + "')");
                mw.statusText.Text = e.Result.Text;
            }
        }

        private void SRE_AudioSignalProblemOccurred(object sender, AudioSignalProblemOccurredEventArgs e)
        {
            this.JsFunction("xs_event('log', 'AudioSignalProblemOccurred : " + e.AudioSignalProblem.ToString() + "')");
        }

        private void SRE_AudioLevelUpdated(object sender, AudioLevelUpdatedEventArgs e)
        {
            // Drives the window's level bar; the rejection, recognition and completion handlers
            // set it back to 0.
            mw.audioLevel.Value = e.AudioLevel;
        }

        
        // Main Logic for SpeechRecognitionEngine(sre)
        // Recognize 가 완료되면 받는 핸들러
        private void SRE_SpeechRecognized(object sender, SpeechRecognizedEventArgs e)
        {
            mw.audioLevel.Value = 0;
            mw.statusText.Text = "";

            this.JsFunction("xs_event('log','인식: " + JsText(e.Result.Text)+"')");

            if (e.Result != null)
            {
                string recognized = e.Result.Text;
                float confidence = e.Result.Confidence;

                Console.WriteLine("\nRecognized: " + recognized);
                // The float is formatted with the current culture, so the logged score may use a
                // comma as decimal separator.
                this.JsFunction("xs_event('log','인식점수: " + confidence + "')");

                // Only the recognized text is sent to the page, without the confidence score.
                this.JsFunction("xs_event('speech_recognized','" + JsText(e.Result.Text) + "')");

                if (confidence < 0.6)
                {
                    return;
                }
            }

        }

        // SpeechReocgnitionEnginer 초기화 (XSInit)
        public void SrInit()
        {
            int no_device = 0;

            // Both flags start true and either catch clears them, so after the two steps they stay
            // true only if the engine was created and the microphone selected.
            this.initedSR = true;    // 초기화 완료
            this.enableSR = true;   // 음성인식 사용가능

            this.sr_grammar_sentence = "";  //음성인식 출력용 문장

            // 음성인식 엔진 초기화
            try
            {
                // 음성인식 엔진 생성
                CultureInfo cInfo = new System.Globalization.CultureInfo("en-us");

                // The engine's culture is fixed here, while SrStart takes the grammar culture from
                // mw.sre_lang. Creation throws if the recognizer is not installed, which the catch
                // below turns into an alert.
                sre = new SpeechRecognitionEngine(cInfo);

                JsFunction("xs_event('log', '음성인식 엔진 로드')");

                // 음성인식 거부 기준 설정값 설정
                sre.UpdateRecognizerSetting("CFGConfidenceRejectionThreshold", Properties.Settings.Default.rejectionthreshold);

            }
            catch (Exception ex)
            {
                JsFunction("xs_event('log', '음성인식 엔진 로드 실패." + JsText(ex.Message) + "')");

                mw.AlertOpen("음성인식 엔진의 설치가 필요합니다.", "Info");

                initedSR = false;
                enableSR = false;
                no_device += 1;
            }

            // 인식 설정
            try
            {

                this.sre.SetInputToDefaultAudioDevice();

                JsFunction("xs_event('log', '음성인식 입력장치 선택')");

            }
            catch (Exception ex)
            {
                JsFunction("xs_event('log', '음성인식 입력장치 선택 실패." + JsText(ex.Message) + "')");

                mw.AlertOpen("설치된 마이크가 없습니다. 음성인식 진행을 할 수 없습니다.", "Info");
                
                initedSR = false;
                enableSR = false;
                no_device += 1;
            }

            // Handlers are attached to the engine created by this call only when both steps
            // succeeded.
            if (this.enableSR)
            {
                sre.AudioLevelUpdated += new EventHandler<AudioLevelUpdatedEventArgs>(SRE_AudioLevelUpdated);

                // 인식 완료 등록   - 음성인식 입력 완료결과
                sre.SpeechRecognized += new EventHandler<SpeechRecognizedEventArgs>(SRE_SpeechRecognized);

                sre.AudioSignalProblemOccurred += SRE_AudioSignalProblemOccurred;
                sre.AudioStateChanged += SRE_AudioStateChanged;

                sre.LoadGrammarCompleted += SRE_LoadGrammarCompleted;
                sre.EmulateRecognizeCompleted += SRE_EmulateRecognizeCompleted;

                sre.SpeechDetected += new EventHandler<SpeechDetectedEventArgs>(SRE_SpeechDetected);

                // 인식된 사항에 대한 업데이트
                sre.RecognizerUpdateReached += new EventHandler<RecognizerUpdateReachedEventArgs>(SRE_RecognizerUpdateReached);
                sre.SpeechHypothesized += new EventHandler<SpeechHypothesizedEventArgs>(SRE_SpeechHypothesized);

                // 인식실패시
                sre.SpeechRecognitionRejected += new EventHandler<SpeechRecognitionRejectedEventArgs>(SRE_SpeechRecognitionRejected);

                // 인식 완료
                sre.RecognizeCompleted += new EventHandler<RecognizeCompletedEventArgs>(SRE_RecognizeCompleted);

                sre.SetInputToDefaultAudioDevice();
            }
            else
            {
                JsFunction("xs_event('log', '음성인식 엔진 초기화를 완료하지 못했습니다.')");
            }

        }

        public void JsFunction(string p_command)
        {

            // The returned task is not awaited, so the method may return before the script runs
            // and the script's result is discarded.
            iwebView.CoreWebView2.ExecuteScriptAsync(p_command);
        }

        public void SrStart(string p_grammar)
        {
            int no_device = 0;

            if (!initedSR)
            {
                JsFunction("xs_event('log','음성인식 초기화후 시작할 수 있습니다.')");

            }
            else
            {
                JsFunction("xs_event('log','음성인식 시작 처리중')");

                // 1. 새로운 문장을 받아 GrammarBuilder 생성
                GrammarBuilder gb = new GrammarBuilder();
                p_grammar = p_grammar.Replace("'", "");
                // The whole sentence is appended as one phrase, so the grammar accepts only that
                // exact word sequence.
                gb.Append(p_grammar);

                gb.Culture = mw.sre_lang;

                // 2. GrammarBuilder으로 부터 Grammar 생성
                Grammar g = new Grammar(gb);

                // 3. 인식 최대 갯수 설정
                sre.MaxAlternates = 10;

                // 4. 기존 인식에 대한 인식구를 해제하고 새로운 인식구를 로드
                sre.UnloadAllGrammars();
                // Unloading first leaves exactly one grammar loaded, so the count logged next is
                // 1. These steps are outside the try block, so their exceptions reach the caller.
                sre.LoadGrammar(g);

                JsFunction("xs_event('log', '인식구 로드 " + sre.Grammars.Count + "개')");

                if (no_device == 0)
                {
                    try
                    {
                        // 인식 시작
                        sre.RecognizeAsync(RecognizeMode.Multiple);

                        mw.SetStatusIcon("Microphone", "#aaa");

                        // Stored only after recognition has started.
                        sr_grammar_sentence = p_grammar;

                        mw.statusText.Text = "인식중";
                        JsFunction("xs_event('speech_state', 'start')");
                    }
                    catch (Exception e)
                    {
                        JsFunction("xs_event('log','음성인식을 시작 실패. " + JsText(e.Message) + "')");

                        this.enableSR = false;
                    }
                }
            }
        }

        public void SrStop()
        {
            // The null-conditional calls let SrStop run before SrInit or after a failed engine
            // creation; the page still receives the stop event.
            sre?.UnloadAllGrammars();
            sre?.RecognizeAsyncStop();

            JsFunction("xs_event('speech_state', 'stop')");
        }

        public void SrSetInputDefaultDevice()
        {
            try
            {
                // Any failure, including a null sre before SrInit, is caught and sent to the page
                // as an error event.
                this.sre.SetInputToDefaultAudioDevice();

                JsFunction("xs_event('speech_resume', '')");
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                JsFunction("xs_event('error', '기본 녹음장치 설정에 실패했습니다.')");
            }
            
        }

        public void SrPause()
        {
            
        }

        public void SrResume()
        {
            try
            {
                // Reloads no grammar, so recognition continues with whatever grammar is currently
                // loaded.
                this.sre.SetInputToDefaultAudioDevice();

                sre.RecognizeAsync(RecognizeMode.Multiple);

                mw.statusText.Text = "인식중";
                JsFunction("xs_event('speech_state', 'start')");
            }
            catch (Exception e)
            {
                JsFunction("xs_event('log','음성인식을 시작 실패. " + JsText(e.Message) + "')");

                this.enableSR = false;
            }
        }

        public void SrSetThreshord(string p_threshord)
        {
            if(sre != null)
            {
                // Ignored while no engine exists; SrInit applies the stored setting, not this
                // value.
                sre.UpdateRecognizerSetting("CFGConfidenceRejectionThreshold", p_threshord);
            }
            
        }

        public void SndPlay(string p_filename)
        {
        }

        public void SndStop()
        {
        }

        public void RecStart()
        {
        }

        public void RecStop()
        {

        }

        public void OnDeivceChanged_SR()
        {
        }


        public void OnDeivceChanged_NET()
        {
        }


    }
}
