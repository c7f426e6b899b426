namespace Skeletomb
{
	// a counter, saved to SkelePrefs under its key by Write() (a null key is never saved)
	public class Statistic
	{
		readonly string key;
		long value;
		bool loaded;

		public Statistic( string key )
		{
			this.key = key;
		}

		public long Value
		{
			get
			{
				if( !loaded )
				{
					loaded = true;
					if( key != null )
						value = SkelePrefs.GetLong( key );
				}
				return value;
			}
		}

		public void Set( long value )
		{
			loaded = true;
			this.value = value;
		}

		public void Increment()
		{
			Set( Value + 1 );
		}

		public void Reset()
		{
			Set( 0 );
		}

		public void Write()
		{
			if( key != null )
				SkelePrefs.SetLong( key, Value );
		}
	}
}
