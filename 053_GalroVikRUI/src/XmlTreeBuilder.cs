/*
 * Builds an XmlDocument from text, using stacks for the open elements and their parents.
 */
using System.Collections.Generic;
using System.Xml;

internal sealed class XmlTreeBuilder
{
  private Tokenizer m_lexer;

  private XmlDocument m_doc;
  private Stack<XmlElement> m_element;
  private Stack<XmlElement> m_currentElementParent;

  private XmlTreeBuilder(string text)
  {
    this.m_doc = new XmlDocument();
    this.m_element = new Stack<XmlElement>();
    this.m_currentElementParent = new Stack<XmlElement>();
    this.m_lexer = new Tokenizer(text);
    // The whole text is tokenized before the constructor returns.
    this.m_lexer.Tokenize();
  }
}
