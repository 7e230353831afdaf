/*
 * Lazily lists the shapes on the current slide that carry a link tag accepted by ParserLien, and
 * wraps each one in a ShapePpt built from the parsed name, type, property and flags.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using GalroVik.FW.Global;
using MyOffice.FW.Global;
using MyTableur.FW.Classe;
using MyTableur.FW.Global;
using MyTableur.FW.Interface;
using MyTableur.FW.Win.Classe;
using Microsoft.Office.Interop.PowerPoint;
using MyOffice.FW.FW.Global;
using MyException.FW;
using MyTranslation.FW;
using MyOffice.FW.FW.Classe;
using Microsoft.Win32;

namespace MyOffice.FW.FW.Classe
{
    public sealed partial class TableurPpt : TableurExportBase
    {
        /// <summary>
        /// The iterator runs again on each enumeration, so it reads m_objSlide as it stands at that
        /// moment. Untagged or unparseable shapes are never yielded.
        /// </summary>
        private IEnumerable<ShapePpt> ShapesPpt
        {
            get
            {
                foreach (Microsoft.Office.Interop.PowerPoint.Shape shape in m_objSlide.Shapes)
                {
                    ShapePpt objShape = null;
                    string strTag = null;
                    try
                    {
                        // If reading the tag throws, strTag stays null and the shape is skipped
                        // instead of ending the enumeration.
                        strTag = shape.Tags[APP_INFO_TAG]; // NE PAS TRADUIRE
                    }
                    catch (Exception)
                    { 
                    }
                    
                    string strName;
                    string strType;
                    string strProperty;
                    bool fNegative;
                    bool fAsFormula;

                    // ParserLien is called only for non-empty tags. Its out values are passed
                    // straight to the ShapePpt constructor.
                    if (!string.IsNullOrEmpty(strTag) && ParserLien(strTag, out strName, out strType, out strProperty, out fNegative, out fAsFormula))  
                    {
                        objShape = new ShapePpt(m_objSlide, shape, strName, fNegative, fAsFormula, strType, strProperty);
                    }

                    if (objShape != null)
                    {
                        yield return objShape;
                    }
                }
            }
        }
    }
}
