/*
 * Bundles nine ByteBuffer2 fields, the seenNamespaces collection and the isInitialized flag as
 * public state. The constructor runs ResetBuffers, which calls d() on the buffers it names and t()
 * on seenNamespaces, and sets isInitialized to false.
 */
namespace ODataProvider
{
    internal sealed class TransformState : XmlProcessorBase
    {
        
        public bool isInitialized;
        
        public ByteBuffer2 inputBuffer = new ByteBuffer2();
        
        public ByteBuffer2 namespaceBuffer = new ByteBuffer2();
        
        public ByteBuffer2 localNameBuffer = new ByteBuffer2();
        
        public ByteBuffer2 uriBuffer = new ByteBuffer2();
        
        public ByteBuffer2 valueBuffer = new ByteBuffer2();
        
        public ByteBuffer2 targetBuffer = new ByteBuffer2();
        
        public ByteBuffer2 commentBuffer = new ByteBuffer2();
        
        public ByteBuffer2 elementBuffer = new ByteBuffer2();
        
        public ByteBuffer2 textBuffer = new ByteBuffer2();
        
        public AudienceCollection seenNamespaces = new AudienceCollection();
        
        public TransformState()
        {
            this.ResetBuffers();
        }
        public override void ResetBuffers()
        {
            inputBuffer.d();
            namespaceBuffer.d();
            localNameBuffer.d();
            this.uriBuffer.d();
            valueBuffer.d();
            targetBuffer.d();
            commentBuffer.d();
            elementBuffer.d();
            seenNamespaces.t();
            isInitialized = false;
        }
    }
}
