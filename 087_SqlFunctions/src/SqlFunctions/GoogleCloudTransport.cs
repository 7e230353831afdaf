/*
 * A settings component that builds its three settings objects on each factory call and returns the
 * fields W, l and t as its primary, secondary and tertiary path lists. It reads or writes two
 * named properties itself and leaves every other name to the base class. The Forward methods pass
 * their arguments unchanged to cga. While cga is null they do nothing, so calls made before it is
 * assigned are dropped, not queued.
 */
namespace SqlFunctions
{
    /// <summary>
    /// Authenticates with Google API with the given service and scope.
    /// </summary>    
    internal sealed class GoogleCloudTransport : SettingsBase<TextBuffers, ProcessState, OperationParameters>
    {
        /// <summary>
        /// Each call returns a new instance, and nothing is cached, so callers never share one
        /// object.
        /// </summary>
        protected internal override TextBuffers CreateProjectSettings()
        {
            return new TextBuffers();
        }
        
        protected internal override ProcessState CreateAuthSettings()
        {
            return new ProcessState();
        }
        
        protected internal override OperationParameters CreateServiceSettings()
        {
            return new OperationParameters();
        }

        protected internal override PathSegmentList GetPrimarySettings()
        {
            return W;
        }
        
        protected internal override PathSegmentList GetSecondarySettings()
        {
            return l;
        }
        
        protected internal override PathSegmentList GetTertiarySettings()
        {
            return t;
        }

        /// @summary
        /// This function provides access to all runtime properties
        /// for the contained component.
        /// 
        protected internal override string HandleProperty(ConfigItem aa)
        {
            // For each of the two names, a true aa.f() returns the current value from L() or s().
            // Otherwise aa.u() is passed to d or s, and the method falls through to return the
            // empty string.
            if (aa.e("GoogleProjectId"))
            {
                if (aa.f())
                {
                    return L();
                }
                
                d(aa.u());
            }
            else if (aa.e("OAuthAuthorization"))
            {
                if (aa.f())
                {
                    return s();
                }
                
                s(aa.u());
            }
            else
            {
                // Any other name is resolved by the base class, and its result is returned as is.
                return base.HandleProperty(aa);
            }
            
            return "";
        }

        public override void ForwardCredentials(string aa, string ab, string ac, string ad)
        {
            if (cga != null)
            {
                cga.JN(aa, ab, ac, ad);
            }
        }
        
        public override void ForwardFlags(int aa, int ab, bool[] ac)
        {
            if (cga != null)
            {
                cga.yZ(aa, ab, ac);
            }
        }
        
        public override void ForwardPair(string aa, string ab)
        {
            if (cga != null)
            {
                cga.SR(aa, ab);
            }
        }

        /// <summary>
        /// The eleven arguments go to cga.y in the same order; ForwardShortMessage reaches a
        /// different y overload with seven.
        /// </summary>
        public override void ForwardFullMessage(string aa, string ab, string ac, long ad, string ae, string af, string ag, string ah, string ai, bool aj, bool ak)
        {
            if (cga != null)
            {
                cga.y(aa, ab, ac, ad, ae, af, ag, ah, ai, aj, ak);
            }
        }

        public override void ForwardShortMessage(int aa, string ab, string ac, long ad, string ae, string af, string ag)
        {
            if (cga != null)
            {
                cga.y(aa, ab, ac, ad, ae, af, ag);
            }
        }

        public override void ForwardRemoval(string aa, string ab)
        {
            if (cga != null)
            {
                cga.SJ(aa, ab);
            }
        }
    }
}
