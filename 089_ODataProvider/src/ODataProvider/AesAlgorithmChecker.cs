/*
 * Tests the N() text of the algorithm buffer against fixed names through P. IsAesGcm accepts
 * AES128GCM, AES192GCM and AES256GCM. IsAes accepts AES128, AES192 and AES256, and it also accepts
 * anything IsAesGcm accepts, so every GCM name counts as AES too.
 */
namespace ODataProvider
{
    internal class AesAlgorithmChecker : XmlProcessorBase
    {
        
        protected internal ByteBuffer2 algorithm = new ByteBuffer2();
        
        public AesAlgorithmChecker(object owner, object context) : 
                base(owner, context)
        {
        }
        protected internal bool IsAes()
        {
            return (((XmlProcessorBase.P(algorithm.N(), "AES128") || XmlProcessorBase.P(algorithm.N(), "AES192")) || XmlProcessorBase.P(algorithm.N(), "AES256")) || this.IsAesGcm());
        }
        protected internal bool IsAesGcm()
        {
            return ((XmlProcessorBase.P(algorithm.N(), "AES128GCM") || XmlProcessorBase.P(algorithm.N(), "AES192GCM")) || XmlProcessorBase.P(algorithm.N(), "AES256GCM"));
        }
    }
}
