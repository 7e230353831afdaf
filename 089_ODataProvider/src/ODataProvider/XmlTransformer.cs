/*
 * Holds transform settings behind ITransformOptions and property names, and runs each transform on
 * a fresh one-processor TransformPipeline. A Transform request splits the stored TransformOptions
 * text into type, options and prefixes, and RunTransform hands the property's pq() value to
 * Transform. Transform chooses SetInput or PushInput and copies the pipeline output into the base
 * T buffer. Logging and progress calls end in the virtual OnMessage and OnProgress hooks, which do
 * nothing in this class.
 */
namespace ODataProvider
{
    internal class XmlTransformer : XmlProcessor, ITransformOptions
    {
        
        /// <summary>
        /// Set through the PreserveWhitespace property and passed to AddProcessor as
        /// keepWhitespace, so it decides whether event 4 text reaches output.
        /// </summary>
        protected internal bool withComments;
        
        /// <summary>
        /// Defaults to true. It is set through NormalizeLineEndings and passed to AddProcessor as
        /// normalizeNewlines.
        /// </summary>
        protected internal bool normalizeInput;
        
        protected internal bool reportRead;
        
        protected internal bool preserveWhitespace;
        
        protected internal bool reportWrite;
        
        protected internal bool validateOnly;
        
        /// <summary>
        /// Messages with a level at or below this value reach OnMessage. The default of 1 lets
        /// levels 0 and 1 through.
        /// </summary>
        protected internal int logLevel;
        
        protected internal long progressCount;
        
        /// <summary>
        /// The last percent value sent to OnProgress; ReportReadProgress sends it again with a new
        /// count.
        /// </summary>
        protected internal int currentProgress;
        
        protected internal int progressStart;
        
        protected internal int progressEnd;
        /// <summary>
        /// OnMessage and OnProgress are empty here; a derived class overrides them to act. The
        /// cancel array is passed through untouched.
        /// </summary>
        public virtual void OnMessage(string message)
        {
        }
        public virtual void OnProgress(long count, int percent, int operation, bool[] cancel)
        {
        }
        public bool HasComments()
        {
            return withComments;
        }
        public void SetComments(bool value)
        {
            withComments = value;
        }
        public bool GetNormalizeInput()
        {
            return normalizeInput;
        }
        public void SetNormalizeInput(bool value)
        {
            normalizeInput = value;
        }
        public bool GetReportRead()
        {
            return reportRead;
        }
        public void SetReportRead(bool value)
        {
            reportRead = value;
        }
        public bool GetReportWrite()
        {
            return reportWrite;
        }
        public void SetReportWrite(bool value)
        {
            reportWrite = value;
        }
        public bool GetPreserveWhitespace()
        {
            return this.preserveWhitespace;
        }
        public void SetPreserveWhitespace(bool value)
        {
            this.preserveWhitespace = value;
        }
        public bool GetValidateOnly()
        {
            return validateOnly;
        }
        public void SetValidateOnly(bool value)
        {
            validateOnly = value;
        }
        public int GetLogLevel()
        {
            return logLevel;
        }
        public void SetLogLevel(int value)
        {
            logLevel = value;
        }
        public long GetProgressCount()
        {
            return progressCount;
        }
        public void SetProgressCount(long value)
        {
            progressCount = value;
        }
        public int GetProgressStart()
        {
            return progressStart;
        }
        public void SetProgressStart(int value)
        {
            progressStart = value;
        }
        public int GetProgressEnd()
        {
            return progressEnd;
        }
        public void SetProgressEnd(int value)
        {
            progressEnd = value;
        }
        public void LogIfEnabled(string message, int level)
        {
            if ((level <= logLevel))
            {
                this.OnMessage(message);
            }
        }
        /// <summary>
        /// Scales percent into the start to end range with integer math, multiplying before
        /// dividing: start 10, end 50 and percent 25 give 10 + 40*25/100 = 20.
        /// </summary>
        public void ReportProgress(long count, int start, int end, int percent, int operation, bool[] cancel)
        {
            progressCount = count;
            progressStart = start;
            progressEnd = end;
            currentProgress = (progressStart + ((progressEnd - progressStart) 
                        * percent / 100));
            this.OnProgress(progressCount, currentProgress, operation, cancel);
        }
        public void SetProgressValue(int value, int operation, bool[] cancel)
        {
            currentProgress = value;
            this.OnProgress(progressCount, currentProgress, operation, cancel);
        }
        public void ReportReadProgress(long count, int operation, bool[] cancel)
        {
            this.OnProgress(count, currentProgress, operation, cancel);
        }
        public void WriteText(string text)
        {
            this.d(text);
        }
        public string GetOutputText()
        {
            return this.sL();
        }
        public void SetInput(string text)
        {
            this.f(text);
        }
        private void RunTransform(string input, string method, string options, string prefixes, ByteBuffer2 result)
        {
            this.Transform(input, method, options, prefixes, result);
        }
        /// <summary>
        /// Each call builds a new pipeline from the current flags. Input with X below 256 and no
        /// "&lt;" found by P goes through SetInput; anything else goes through PushInput with
        /// finish true. The pipeline output then goes into result.
        /// </summary>
        public void Transform(string input, string method, string options, string prefixes, ByteBuffer2 result)
        {
            bool noMarkup = ((this.X(input) < 256) && (this.P(input, "<", 0) < 0));
            TransformPipeline pipeline = new TransformPipeline();
            pipeline.AddProcessor(method, options, withComments, normalizeInput, prefixes);
            if (noMarkup)
            {
                pipeline.SetInput(input);
            }
            else
            {
                pipeline.PushInput(input, true);
            }
            result.H(pipeline.GetOutput());
        }
        /// <summary>
        /// Restores the defaults listed here, then passes this object to i as its
        /// ITransformOptions.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            withComments = false;
            normalizeInput = true;
            reportRead = false;
            reportWrite = false;
            validateOnly = false;
            this.preserveWhitespace = false;
            logLevel = 1;
            progressCount = 0L;
            currentProgress = 0;
            progressStart = 0;
            progressEnd = 0;
            this.i((ITransformOptions)(this));
        }
        public virtual void Finish()
        {
        }
        /// <summary>
        /// Passes OptionsText and a comma separator to C. Parts 0, 1 and 2 become type, second and
        /// third, and the later two are used only when present. No parts at all throws
        /// ProtocolException 602.
        /// </summary>
        private void ParseTransformOptions(ByteBuffer2 type, ByteBuffer2 second, ByteBuffer2 third)
        {
            AudienceCollection parts = new AudienceCollection();
            type.d();
            second.d();
            this.C(OptionsText.N(), ",", parts);
            if ((parts.i() == 0))
            {
                throw new ProtocolException(602, "Transform type must not be empty");
            }
            type.H(parts.j(0));
            if ((1 < parts.i()))
            {
                second.H(parts.j(1));
            }
            if ((2 < parts.i()))
            {
                third.H(parts.j(2));
            }
        }
        public XmlTransformer(object owner, object context) : 
                base(owner, context)
        {
            // A ProtocolException from Initialize is caught here, so construction completes even
            // when one is thrown.
            try
            {
                this.Initialize();
            }
            catch (ProtocolException)
            {
            }
        }
        /// <summary>
        /// Handles the transform property names and hands any other name to the base. In each
        /// option branch, pM() true returns the current value as text, while pM() false stores the
        /// new value from pe or ph and returns "". Transform runs only when pM() is false.
        /// </summary>
        protected internal override string ResolveProperty(ArgumentReader property)
        {
            if ((property.pa("Transform") && (property.pM() == false)))
            {
                ByteBuffer2 type = new ByteBuffer2();
                ByteBuffer2 second = new ByteBuffer2();
                ByteBuffer2 third = new ByteBuffer2();
                this.ParseTransformOptions(type, second, third);
                if ((type.f() == 0))
                {
                    throw new ProtocolException(602, "Transform type must not be empty");
                }
                this.H(type.N(), type);
                // The property's pq() value is the input. Type, second and third become method,
                // options and prefixes, and the result lands in the base T buffer, which is also
                // returned.
                this.RunTransform(property.pq(), type.N(), second.N(), third.N(), ((XmlProcessorBase)(this)).T);
                return ((XmlProcessorBase)(this)).T.N();
            }
            if (property.pa("TransformOptions"))
            {
                if ((property.pM() == true))
                {
                    return OptionsText.N();
                }
                // The stored text is what ParseTransformOptions reads on the next Transform
                // request.
                OptionsText.H(property.pq());
                return "";
            }
            if (property.pa("LogLevel"))
            {
                if ((property.pM() == true))
                {
                    return (this.GetLogLevel() + "");
                }
                this.SetLogLevel(property.ph());
            }
            else
            {
                if (property.pa("PreserveWhitespace"))
                {
                    if ((property.pM() == true))
                    {
                        return (this.HasComments() + "");
                    }
                    this.SetComments(property.pe());
                }
                else
                {
                    if (property.pa("NormalizeLineEndings"))
                    {
                        if ((property.pM() == true))
                        {
                            return (this.GetNormalizeInput() + "");
                        }
                        this.SetNormalizeInput(property.pe());
                    }
                    else
                    {
                        if (property.pa("ReadFromProgressEvent"))
                        {
                            if ((property.pM() == true))
                            {
                                return (this.GetReportRead() + "");
                            }
                            this.SetReportRead(property.pe());
                        }
                        else
                        {
                            if (property.pa("WriteToProgressEvent"))
                            {
                                if ((property.pM() == true))
                                {
                                    return (this.GetReportWrite() + "");
                                }
                                this.SetReportWrite(property.pe());
                            }
                            else
                            {
                                return base.ResolveProperty(property);
                            }
                        }
                    }
                }
            }
            return "";
        }
    }
}
