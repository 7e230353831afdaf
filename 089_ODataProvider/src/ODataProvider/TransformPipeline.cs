/*
 * Chains CanonicalXmlProcessor instances. AddProcessorWithOptions appends one, configured from a
 * method name and flags. Input enters the first processor through PushInput or SetInput.
 * ForwardOutput moves text from one processor to the next, and text from the last goes into
 * output, which GetOutput returns. FlushFrom sends a finishing empty push along the same chain.
 * GetMode turns method names into mode numbers and rejects any other name with ProtocolException
 * 602.
 */
namespace ODataProvider
{
	using System;
	
	
    
    
    internal sealed class TransformPipeline : XmlProcessorBase, IPipeline
    {
        
        /// <summary>
        /// Processors in chain order. Position 0 takes outside input, and each processor's position
        /// is the value it received through P.
        /// </summary>
        protected internal ObjectList2 processors = new ObjectList2();
        
        /// <summary>
        /// Receives text from the last processor through ForwardOutput. SetInput and Reset call d()
        /// on it.
        /// </summary>
        protected internal ByteBuffer2 output = new ByteBuffer2();
        
        internal TransformPipeline()
        {
            this.Initialize();
        }
        public int ProcessorCount()
        {
            return processors.Count;
        }
        public void AddProcessor(string method, string text, bool keepWhitespace, bool normalizeNewlines, string inclusivePrefixes)
        {
            this.AddProcessorWithOptions(method, text, keepWhitespace, normalizeNewlines, inclusivePrefixes, false);
        }
        public void AddProcessorWithOptions(string method, string text, bool keepWhitespace, bool normalizeNewlines, string inclusivePrefixes, bool rawEvdefen)
        {
            // The new processor gets this pipeline as owner and through E. P gives it Count - 1,
            // its position, which ForwardOutput and FlushFrom compare against ProcessorCount() -
            // 1.
            CanonicalXmlProcessor created = new CanonicalXmlProcessor(this, new object());
            processors.Add(created);
            CanonicalXmlProcessor processor = ((CanonicalXmlProcessor)(processors[(processors.Count - 1)]));
            processor.E(this);
            ((XmlProcessorBase)(processor)).i(this.H());
            processor.P(processors.Count - 1);
            processor.A(false);
            processor.ProcessText(text);
            processor.SetMode(this.GetMode(method));
            processor.SetKeepWhitespace(keepWhitespace);
            processor.SetNormalizeNewlines(normalizeNewlines);
            processor.SetInclusivePrefixes(inclusivePrefixes);
            processor.SetEscapeEvdefen(rawEvdefen);
            // m(true) runs only when the processor's H() is not null, after i passed it this
            // pipeline's H().
            if ((processor.H() != null))
            {
                processor.m(true);
            }
        }
        public override void Reset()
        {
            processors.Clear();
            output.d();
        }
        /// <summary>
        /// Only processor 0 receives the text, so with no processors it reaches nothing.
        /// LogPipeline runs only when finish is true.
        /// </summary>
        public void PushInput(string text, bool finish)
        {
            if ((0 < processors.Count))
            {
                ((XmlProcessor)(processors[0])).m(text, finish);
            }
            if ((finish == true))
            {
                this.LogPipeline();
            }
        }
        /// <summary>
        /// Unlike PushInput, this calls d() on output first. It then hands the text to the first
        /// processor through C followed by sY, and always logs.
        /// </summary>
        public void SetInput(string text)
        {
            output.d();
            if ((0 < processors.Count))
            {
                XmlProcessor first = ((XmlProcessor)(processors[0]));
                first.C(text);
                first.sY();
            }
            this.LogPipeline();
        }
        public string GetOutput()
        {
            return output.N();
        }
        /// <summary>
        /// Text from processor index goes to index + 1 with finish false; text from the last
        /// processor goes to output. With two processors, index 0 feeds processor 1, and index 1
        /// writes to output.
        /// </summary>
        public void ForwardOutput(int index, string text)
        {
            if ((index < (this.ProcessorCount() - 1)))
            {
                ((XmlProcessor)(processors[(index + 1)])).m(text, false);
                return;
            }
            output.N(text);
        }
        /// <summary>
        /// The last processor has no successor, so a call with its index sends nothing.
        /// </summary>
        public void FlushFrom(int index)
        {
            if ((index < (this.ProcessorCount() - 1)))
            {
                ((XmlProcessor)(processors[(index + 1)])).m("", true);
            }
        }
        /// <summary>
        /// Maps method names to the modes CanonicalXmlProcessor uses: EXC_C14N 2, EXC_C14N_COMMENTS
        /// 3, C14N 0, C14N_COMMENTS 1, C14N11 4 and C14N11_COMMENTS 5, tested in that order through
        /// Tf. Any other name throws ProtocolException 602 with the name in the message, so -1 is
        /// never returned.
        /// </summary>
        private int GetMode(string method)
        {
            int mode = -1;
            ByteBuffer2 name = new ByteBuffer2();
            name.H(method);
            if ((name.Tf("EXC_C14N") == true))
            {
                mode = 2;
            }
            else
            {
                if ((name.Tf("EXC_C14N_COMMENTS") == true))
                {
                    mode = 3;
                }
                else
                {
                    if ((name.Tf("C14N") == true))
                    {
                        mode = 0;
                    }
                    else
                    {
                        if ((name.Tf("C14N_COMMENTS") == true))
                        {
                            mode = 1;
                        }
                        else
                        {
                            if ((name.Tf("C14N11") == true))
                            {
                                mode = 4;
                            }
                            else
                            {
                                if ((name.Tf("C14N11_COMMENTS") == true))
                                {
                                    mode = 5;
                                }
                                else
                                {
                                    ByteBuffer2 message = new ByteBuffer2();
                                    message.H("The transform method \'{0}\' is not supported.");
                                    message.TT("{0}", method);
                                    throw new ProtocolException(602, message.N());
                                }
                            }
                        }
                    }
                }
            }
            return mode;
        }
        /// <summary>
        /// Does nothing when H() is null. Otherwise it logs the processor count, then each
        /// processor's sL() text followed by a d("") call, and then the final output.
        /// </summary>
        protected internal void LogPipeline()
        {
            if ((this.H() == null))
            {
                return;
            }
            this.y(this.C("The pipe contains {0} XML processors.", processors.Count));
            for (int index = 0; (index < processors.Count); index = (index + 1))
            {
                XmlProcessor processor = ((XmlProcessor)(processors[index]));
                this.y(this.C("Input for processor {0}:", index));
                this.y(processor.sL());
                processor.d("");
            }
            this.y("Output for the last processor:");
            this.y(output.N());
        }
    }
}
