/*
 * Keeps two entity lists for a screen and drives them once per frame as an XNA drawable component.
 * Update advances the plain entities first and the sequence entities after them. Draw wraps both
 * lists in a single SpriteBatch Begin/End pair, sequence entities before plain ones. The
 * SpriteBatch and ContentManager come from the owner, and owners fill the lists through the
 * properties.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using ERS.Components.Entity;
using ObneRa;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace ERS.Components.Entity
{
    public class EntityComponentManager : DrawableGameComponent
    {
        #region Fields
        protected ContentManager content;
        protected SpriteBatch sb;

        /// <summary>
        /// Handed out by reference through Entities, so owners add and remove entities directly.
        /// The index loops below read Count on every pass, so an entity appended during an update
        /// is still updated in the same frame.
        /// </summary>
        protected List<EntityComponent> entities;
        public List<EntityComponent> Entities { get { return entities; } }

        private List<SequenceEntity> sequenceEntities;
        public List<SequenceEntity> SequenceEntities { get { return sequenceEntities; } }
        #endregion

        #region Constructors
        public EntityComponentManager(Game game, ContentManager content, SpriteBatch sb) : base(game)
        {
            this.content = content;
            this.sb = sb;

            entities = new List<EntityComponent>();
            sequenceEntities = new List<SequenceEntity>();
        }
        #endregion

        #region Methods

        #region Initialization
        protected override void LoadContent()
        {
            base.LoadContent();
        }
        #endregion

        #region Update
        public override void Update(GameTime gameTime)
        {
            this.UpdateEntities(gameTime);
            for (int i = 0; i < sequenceEntities.Count; i++)
            {
                sequenceEntities[i].Update(gameTime);
            }
            base.Update(gameTime);
        }

        #region Update Actions
        protected void UpdateEntities(GameTime gameTime)
        {
            for (int i = 0; i < entities.Count; i++)
            {
                entities[i].Update(gameTime);
            }
        }
        #endregion
        #endregion

        #region Draw
        public override void Draw(GameTime gameTime)
        {
            //Batch entities and draw them.
            this.sb.Begin(SpriteSortMode.BackToFront, BlendState.AlphaBlend);
            // The batch sorts BackToFront, so the final layering follows each sprite's layer depth
            // rather than the order of these two loops.
            for (int i = 0; i < sequenceEntities.Count; i++)
            {
                sequenceEntities[i].Draw(this.sb);
            }
            for (int i = 0; i < entities.Count; i++)
            {
                entities[i].Draw(this.sb);
            }
            this.sb.End();
            base.Draw(gameTime);
        }
        #endregion

        #region Enum Helper
        /// <summary>
        /// Returns every member of the argument's enum type, not just the argument; the value only
        /// supplies the type. Enum members are public static fields, so an enum declared with A, B
        /// and C yields exactly those three values.
        /// </summary>
        public IEnumerable<Enum> GetValues(Enum enumeration)
        {
            List<Enum> returnEnum = new List<Enum>();

            // Use Reflection to get the field list from the given Enum.
            System.Reflection.FieldInfo[] fields = enumeration.GetType().GetFields(
                System.Reflection.BindingFlags.Public |
                System.Reflection.BindingFlags.Static
            );

            // Loop through all the fields to extract the values.
            foreach (System.Reflection.FieldInfo field in fields)
            {
                // GetValue ignores its argument for a static field; the result is the boxed
                // member, cast back to Enum.
                returnEnum.Add((Enum)field.GetValue(enumeration));
            }

            return returnEnum;
        }
        #endregion
        #endregion
    }
}
