/*
 * Exposes request, response and context as untyped objects, which callers must cast.
 */
using System;

namespace MelmeTro {
	
	public interface MIRORELHttpService {
		Object GetRequest();
		Object GetResponse();
		Object GetContext();
	}
}
